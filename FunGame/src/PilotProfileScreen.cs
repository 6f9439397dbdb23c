/*
 * Shows a player's pilot profile as a popup. It has the gamer picture, gamertag with rank points,
 * rank insignia and name, and single- and multiplayer best results in two columns, plus an orb
 * inventory menu. LoadContent builds all strings and their centering origins once. Update advances
 * activeTime only while the screen is Active, and Draw turns that time into an opening animation:
 * the background panel first widens and then opens vertically, while a curve slides all content in
 * from the left. Unless the profile belongs to the selected local player, the menu is locked and
 * its Y and X actions are ignored. Leaving requests a save when the player data needs one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SharedContent;

namespace FunGame {
    class PilotProfileScreen : GameScreen {

        const float transitionTime = 1.0f;

        /// <summary>
        /// Horizontal offset added to every drawn element; only X is set, from the bounce curve.
        /// </summary>
        private Vector2 curveDelta = Vector2.Zero;
        /// <summary>
        /// The curve is evaluated at 1 - activeTime. activeTime starts at .01, which puts the
        /// content near -4000, far off-screen to the left. At activeTime .875 the offset is 50
        /// pixels to the right, and at 1 it settles at 0. Later times give positions before the
        /// first key, which under the Curve's default constant pre-loop keep the offset at 0.
        /// </summary>
        private Curve bounceCurve = new Curve();
        private CurveKey key0 = new CurveKey(0, 0);
        private CurveKey key1 = new CurveKey(.125f, 50);
        private CurveKey key2 = new CurveKey(1f, -4000);

        private OrbInventoryMenu menu;
        Vector2 rankPosition;
        Color leftColor = Color.White;
        private Vector2 rankOrigin;
        private Vector2 rankStringPos;
        private Vector2 rankStringOrig;
        private Vector2 singlePlayerPos;
        private Vector2 singlePlayerOrigin;
        private Vector2 multiPlayerPos;
        private Vector2 multiPlayerOrigin;
        private string multiPlayerString;
        private string singlePlayerString;
        private string rankString;
        private string assaultMPString;
        private string assaultSPString;
        private string interceptMPString;
        private string interceptSPString;
        private string survivalMPString;
        private string survivalSPString;
        private Texture2D rankTexture;
        Texture2D gamerTexture;
        Gamer gamer;
        PlayerData playerData;
        private Vector2 assaultOrigin;
        private Vector2 assaultMPOrigin;
        private Vector2 assaultPos;
        private Vector2 assaultMPPos;
        /// <summary>
        /// The first quarter second of activeTime widens the panel and the next quarter second
        /// opens it vertically; expandTime also decides when the sound plays.
        /// </summary>
        const double expandTime = .25;
        const double expand2Time = .25;
        Texture2D backTexture;
        private Vector2 survivalMPOrigin;
        private Vector2 survivalOrigin;
        private Vector2 survivalPos;
        private Vector2 survivalMPPos;
        private Vector2 interceptOrigin;
        private Vector2 interceptMPOrigin;
        private Vector2 interceptPos;
        private Vector2 interceptMPPos;
        /// <summary>
        /// True when the profile's gamer is the signed-in gamer at ScreenManager.SelectedPlayer; it
        /// gates menu locking and the Y and X actions.
        /// </summary>
        bool localPlayer;
        /// <summary>
        /// Seconds spent in the Active state, driving both the slide and the panel animation.
        /// </summary>
        double activeTime = .01f;
        /// <summary>
        /// Set once the ScreenOn sound has played, so it plays only once per screen.
        /// </summary>
        bool playSound;
        string rankPointString;

        #region Initialization

        public PilotProfileScreen(Gamer gamer, PlayerData playerData) {
            menu = new OrbInventoryMenu(false, 0, this, playerData);
            // The menu starts 5000 pixels left of center, off-screen, until Draw places it each
            // frame.
            menu.Position = ScreenManager.centerOfScreen - new Vector2(5000, 40);
            IsPopup = true;
            this.gamer = gamer;
            this.playerData = playerData;
            // Built once, so the text reads as the gamertag followed by, for example, " (1200
            // RP)"; later rank point changes do not show until the screen is recreated.
            rankPointString = gamer.Gamertag + " (" + playerData.RankPoints.ToString() + " RP)";
            bounceCurve.Keys.Add(key0);
            bounceCurve.Keys.Add(key1);
            bounceCurve.Keys.Add(key2);
        }

        #endregion

        public override void LoadContent() {
            playerData.ResetPowerOrbIventory();
            // A profile of someone other than the selected local player gets a locked menu.
            localPlayer = gamer == Gamer.SignedInGamers[(PlayerIndex)ScreenManager.SelectedPlayer];
            menu.Locked = !localPlayer;
            menu.LoadContent();
            base.LoadContent();
            menu.UpdateMenuItems();
            // If fetching the profile picture throws any exception, the "blank" texture is used
            // instead.
            try {
                gamerTexture = gamer.GetProfile().GamerPicture;
            }
            catch {
                gamerTexture = ScreenManager.Game.Content.Load<Texture2D>("blank");
            }
            // Stats are laid out in pairs: multiplayer at x = 256 and single player at x = 1024.
            // Rows are at y 300 for headings, 360 for assault, 400 for intercept and 440 for
            // survival. Origins are half the measured string size, so each string is centered on
            // its point.
            assaultMPString = "Quickest Assault: " + playerData.BestAssaultTimeStringMP();
            assaultSPString = "Quickest Assault: " + playerData.BestAssaultTimeString();
            assaultMPOrigin = ScreenManager.MediumFont.MeasureString(assaultMPString) / 2f;
            assaultOrigin = ScreenManager.MediumFont.MeasureString(assaultSPString) / 2f;
            assaultMPPos = new Vector2(256, 360);
            assaultPos = new Vector2(1024, 360);
            interceptMPString = "Best Intercept: " + playerData.BestAmbushScoreStringMP();
            interceptSPString = "Best Intercept: " + playerData.BestAmbushScoreString();
            interceptMPOrigin = ScreenManager.MediumFont.MeasureString(interceptMPString) / 2f;
            interceptOrigin = ScreenManager.MediumFont.MeasureString(interceptSPString) / 2f;
            interceptMPPos = new Vector2(256, 400);
            interceptPos = new Vector2(1024, 400);
            survivalMPString = "Longest Survival: " + playerData.BestSurvivalTimeStringMP();
            survivalSPString = "Longest Survival: " + playerData.BestSurvivalTimeString();
            survivalMPOrigin = ScreenManager.MediumFont.MeasureString(survivalMPString) / 2f;
            survivalOrigin = ScreenManager.MediumFont.MeasureString(survivalSPString) / 2f;
            singlePlayerString = "SINGLEPLAYER";
            multiPlayerString = "MULTIPLAYER";
            multiPlayerPos = new Vector2(256, 300);
            singlePlayerPos = new Vector2(1024, 300);
            singlePlayerOrigin = ScreenManager.MediumFont.MeasureString(singlePlayerString) / 2f;
            multiPlayerOrigin = ScreenManager.MediumFont.MeasureString(multiPlayerString) / 2f;
            survivalMPPos = new Vector2(256, 440);
            survivalPos = new Vector2(1024, 440);
            rankString = playerData.RankToString();
            rankStringOrig = ScreenManager.MediumFont.MeasureString(rankString) / 2f;
            rankStringPos = new Vector2(ScreenManager.centerOfScreen.X, 264);
            // RankIndex picks the insignia. The insignia and the rank name are both centered on
            // the screen's X, at y 186 and 264.
            rankTexture = AbaddonContent.rankTextures[playerData.RankIndex()];
            rankOrigin = new Vector2(rankTexture.Width, rankTexture.Height) / 2f;
            rankPosition = new Vector2(ScreenManager.centerOfScreen.X, 186);
            backTexture = ScreenManager.Game.Content.Load<Texture2D>("images\\pilotinfohalf");
        }

        public override void HandleInput(InputState input) {
            // Direction input reaches the menu even when it is locked; only the Y and X actions
            // below depend on localPlayer.
            if (input.IsMenuUp(ControllingPlayer)) {
                menu.MenuUp(true);
            }
            if (input.IsMenuDown(ControllingPlayer)) {
                menu.MenuDown(true);
            }
            if (input.IsMenuLeft(ControllingPlayer)) {
                menu.MenuLeft(true);
            }
            if (input.IsMenuRight(ControllingPlayer)) {
                menu.MenuRight(true);
            }
            PlayerIndex playerIndex;
            if (localPlayer) {
                if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex)) {
                    menu.Select2(playerIndex);
                }
                if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex)) {
                    menu.Select3(playerIndex);
                }
            }
            // LeftShoulder opens the PowerOrb conversation over this screen with a fade of 230
            // instead of its default 171; it is added with no controlling player.
            if (input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer, out playerIndex)) {
                Conversation convo = ScreenManager.Game.Content.Load<Conversation>("Conversations/PowerOrb");
                ConversationScreen newScreen = new ConversationScreen(convo);
                newScreen.FadeMultiplier = 230;
                ScreenManager.AddScreen(newScreen, null);
            }

            if (input.IsTabMenuSelect(ControllingPlayer, out playerIndex)) {
                OnSelectEntry(playerIndex);
            } else if (input.IsMenuCancel(ControllingPlayer, out playerIndex)) {
                OnCancel(playerIndex);
            }
        }

        public override void Draw(GameTime gameTime) {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // TransitionAlpha is 255 when fully on, so the backdrop fade reaches 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            curveDelta.X = bounceCurve.Evaluate((float)(1 - activeTime));
            spriteBatch.Begin();
            // At activeTime .125, theScale .5 and vertScale 1 give width 640 and height 235. The
            // top half then fills a 640 by 125 band from y 235 to 360, centered on x 640, and the
            // flipped copy mirrors it below 360. From activeTime .5 onward, width 1280 and height
            // 0 fill the whole 1280 by 720 area. Both draws take the same width from the texture's
            // top 360 - height rows.
            float theScale = MathHelper.Clamp((float)(activeTime / expandTime), 0f, 1f);
            float vertScale = 1f - MathHelper.Clamp((float)((activeTime - expandTime) / expand2Time), 0f, 1f);
            int width = (int)(1280 * theScale);
            int height = (int)(235 * vertScale);
            spriteBatch.Draw(backTexture, new Rectangle(640 - width / 2, height, width, 360 - height), new Rectangle(640 - width / 2, 0, width, 360 - height), Color.White, 0, Vector2.Zero, SpriteEffects.None, 0f);
            spriteBatch.Draw(backTexture, new Rectangle(640 - width / 2, 360, width, 360 - height), new Rectangle(640 - width / 2, 0, width, 360 - height), Color.White, 0, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
            // Repositioned every frame so the menu follows the slide.
            menu.Position = ScreenManager.centerOfScreen - new Vector2(160, 46) + curveDelta;
            menu.Draw(gameTime);
            if (gamerTexture != null)
                spriteBatch.Draw(gamerTexture, new Vector2(128, 138) + curveDelta, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, singlePlayerString, singlePlayerPos + curveDelta, Color.White, 0f, singlePlayerOrigin, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, multiPlayerString, multiPlayerPos + curveDelta, Color.White, 0f, multiPlayerOrigin, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, rankPointString, new Vector2(206, 146) + curveDelta, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, rankString, rankStringPos + curveDelta, Color.White, 0f, rankStringOrig, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, assaultMPString, assaultMPPos + curveDelta, leftColor, 0f, assaultMPOrigin, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, assaultSPString, assaultPos + curveDelta, leftColor, 0f, assaultOrigin, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, survivalMPString, survivalMPPos + curveDelta, leftColor, 0f, survivalMPOrigin, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, survivalSPString, survivalPos + curveDelta, leftColor, 0f, survivalOrigin, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, interceptMPString, interceptMPPos + curveDelta, leftColor, 0f, interceptMPOrigin, 1f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.MediumFont, interceptSPString, interceptPos + curveDelta, leftColor, 0f, interceptOrigin, 1f, SpriteEffects.None, 1f);
            spriteBatch.Draw(rankTexture, rankPosition + curveDelta, null, Color.White, 0f, rankOrigin, 1f, SpriteEffects.None, 1);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive) {
            // activeTime waits for the base transition to reach Active. With TransitionOnTime left
            // at zero, that happens from the second Update onward.
            if (ScreenState == ScreenState.Active) {
                activeTime += gameTime.ElapsedGameTime.TotalSeconds;
            }
            // Fires once the panel has finished widening.
            if (!playSound && activeTime > expandTime) {
                ScreenManager.AudioManager.PlaySound("ScreenOn");
                playSound = true;
            }
            // The menu is updated every frame, whatever the screen's state.
            menu.Update(gameTime);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex) {
            ExitScreen();
            // Orb changes made here are saved on leaving.
            ScreenManager.GameSaveRequested |= playerData.NeedsToBeSaved;
        }
        protected void OnCancel(object sender, PlayerIndexEventArgs e) {
        }
        /// <summary>
        /// Reached from tab-menu select in HandleInput; it does nothing here, so selection has
        /// effect only where a derived screen overrides it.
        /// </summary>
        protected virtual void OnSelectEntry(PlayerIndex playerIndex) {
        }

    }
    
}
