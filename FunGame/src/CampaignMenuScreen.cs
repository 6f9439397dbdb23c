/*
 * Builds the campaign menu from the save slots, animates its backing panel open, and starts a new
 * or saved story game. Update rebuilds the entries whenever the loaded flag is clear and no
 * campaign load is pending. Saved slots come first, then one "New Game" entry, and loadedGameSlots
 * maps each saved entry's menu index back to its slot. Draw uses activeTime, which counts only
 * while the screen is active and built, to slide the entries in along a curve and unfold the
 * panel. The X button sets the delete request on ScreenManager and clears the loaded flag, so the
 * list is rebuilt from the save data afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using FunGame;
using System;
using Microsoft.Xna.Framework.Input;

using System.Collections.Generic;

namespace FunGame
{
    /// <summary>
    /// The campaign menu lists the saved games and offers a new game in a free slot.
    /// </summary>
    class CampaignMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// When false, the next Update that passes the load guard rebuilds MenuEntries and
        /// loadedGameSlots from LocalSaveData.
        /// </summary>
        bool loaded = false;
        /// <summary>
        /// Makes the "ScreenOn" sound play once, the first time activeTime passes expandTime.
        /// </summary>
        bool playSound = false;
        bool isCovered = false;

        MenuEntry[] slotEntries = new MenuEntry[3];
        /// <summary>
        /// Save slot that NewSelected starts in; it stays -1 until a rebuild finds an empty slot,
        /// and a rebuild with no empty slot leaves the previous value.
        /// </summary>
        int freeSlot = -1;

        /// <summary>
        /// Save slot index for each saved-game entry, by menu position; saved entries are added
        /// first, so a menu index below Count is always a saved game.
        /// </summary>
        List<int> loadedGameSlots = new List<int>();

        const float transitionTime = 1f;
        const double expandTime = .25;
        const double expand2Time = .25;
        SpriteFont smallFont;
        Texture2D backTexture;

        Vector2 curveDelta = Vector2.Zero;
        /// <summary>
        /// Keys map 1 - activeTime to a horizontal offset: just after opening, Evaluate(.99) is
        /// near -4000, so the entries sit far off screen to the left; at activeTime .875 it gives
        /// 50, a small overshoot; at activeTime 1 it gives 0.
        /// </summary>
        Curve bounceCurve = new Curve();
        CurveKey key0 = new CurveKey(0, 0);
        CurveKey key1 = new CurveKey(.125f, 50);
        CurveKey key2 = new CurveKey(1f, -4000);

        /// <summary>
        /// Starts above zero, so the panel draw test in Draw already passes on the first frame.
        /// </summary>
        double activeTime = .01;

        /// <summary>
        /// Constructor sets up the bounce curve and the menu layout.
        /// </summary>
        public CampaignMenuScreen()
            : base("Campaign", true)
        {
            bounceCurve.Keys.Add(key0);
            bounceCurve.Keys.Add(key1);
            bounceCurve.Keys.Add(key2);

            displayTitle = true;
            
            menuStartPosition = new Vector2(128, 188);

            // Both transitions are zero, so the screen appears and leaves at once and the opening
            // animation is driven only by activeTime.
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
            PlayerIndex inuse;
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out inuse))
            {
                // Only saved entries can be deleted; on the "New Game" entry the index is at or
                // past loadedGameSlots.Count and the press is ignored.
                if (CurrentSelection < loadedGameSlots.Count) { 
                    ScreenManager.CampaignDeleteRequested = true;
                    ScreenManager.LocalGameData.CurrentSlot = loadedGameSlots[CurrentSelection];
                    loaded = false;
                }
            }
        }

        #endregion

        #region Handle Input
        public override void LoadContent()
        {
            SignedInGamer gamer = Gamer.SignedInGamers[ControllingPlayer.Value];
            if (gamer != null) {
                gamer.Presence.PresenceMode = GamerPresenceMode.SinglePlayer;
            }

            smallFont = ScreenManager.Game.Content.Load<SpriteFont>("hudfont");
            backTexture = ScreenManager.Game.Content.Load<Texture2D>("images\\pilotinfohalf");

            BuyLists.LoadStoryModeLists(69, ScreenManager.Game.Content);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);

            // Time only counts once the entries exist, so the slide and unfold start from the
            // rebuilt list rather than from an empty one.
            if (ScreenState == FunGame.ScreenState.Active && loaded)
                activeTime += gameTime.ElapsedGameTime.TotalSeconds;

            isCovered = otherScreenHasFocus;

            if (!playSound && activeTime > expandTime) {
                ScreenManager.AudioManager.PlaySound("ScreenOn");
                playSound = true;
            }
            
            
            // The list is not rebuilt while a campaign load is pending or its popup is on top,
            // because the save data may be incomplete.
            if (!ScreenManager.CampaignLoadRequest && !otherScreenHasFocus) {
                if (!loaded) {
                    MenuEntries.Clear();
                    loadedGameSlots.Clear();

                    // Example: slots [save, null, save] give "Mission n" for slot 0, "Mission m"
                    // for slot 2, then "New Game" for slot 1, with loadedGameSlots [0, 2] and
                    // freeSlot 1.
                    for(int i = 0; i < ScreenManager.LocalSaveData.Length; i++) {
                        if (ScreenManager.LocalSaveData[i] != null) {
                            slotEntries[i] = new MenuEntry("Mission " + (ScreenManager.LocalSaveData[i].CurrentLevel + 1));
                            slotEntries[i].Selected += LoadSelected;
                            MenuEntries.Add(slotEntries[i]);
                            loadedGameSlots.Add(i);
                        }
                    }

                    for (int i = 0; i < ScreenManager.LocalSaveData.Length; i++) {
                        if (ScreenManager.LocalSaveData[i] == null) {
                            slotEntries[i] = new MenuEntry("New Game");
                            slotEntries[i].Selected += NewSelected;
                            MenuEntries.Add(slotEntries[i]);
                            freeSlot = i;
                            // Only the first empty slot is offered, so there is at most one "New
                            // Game" entry.
                            break;
                        }
                    }
                    loaded = true;
                }
            }
            
        }

        public override void DrawGlow(GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SmallFont;

            
            Vector2 position = menuStartPosition;
            
            curveDelta.X = bounceCurve.Evaluate((float)(1- activeTime));

            // The panel opens in two steps: pct widens it from 0 to 1280 pixels over the first .25
            // s, for example 640 at .125 s, then pct2 shrinks the gap from 235 to 0 over the next
            // .25 s, for example 117 at .375 s.
            float pct = MathHelper.Clamp(((float)activeTime / (float)expandTime), 0, 1);
            float pct2 = 1 - MathHelper.Clamp(((float)(activeTime-expandTime) / (float)expand2Time), 0, 1);
            int width = (int)(1280* pct);
            int height = (int)(235 * pct2);

            double time = Math.Pow(TransitionPosition, 2);
            Vector2 textPosition = ScreenManager.centerOfScreen
                                    + new Vector2(225, 30);

            Color color = Color.White;
            color.A = TransitionAlpha;
            position.X += curveDelta.X;

            spriteBatch.Begin(SpriteBlendMode.Additive);
            if (activeTime > 0 && !ScreenManager.CampaignLoadRequest) {
                // The top half covers rows height to 360, and the bottom half is the same texture
                // rows drawn flipped from 360 down, so the panel grows outward from the middle
                // line.
                ScreenManager.SpriteBatch.Draw(backTexture, new Rectangle(640 - width / 2, height, width, (360 - height)),
                                        new Rectangle(640 - width / 2, 0, width, (360 - height)), Color.White);
                ScreenManager.SpriteBatch.Draw(backTexture, new Rectangle(640 - width / 2, 360, width, (360 - height)),
                                        new Rectangle(640 - width / 2, 0, width, (360 - height)), Color.White, 0,
                                        Vector2.Zero, SpriteEffects.FlipVertically, 0);
            }
            for (int i = 0; i < MenuEntries.Count; i++) {
                MenuEntry menuEntry = MenuEntries[i];

                bool isSelected = IsActive && (i == CurrentSelection);

                menuEntry.Draw(this, position, isSelected, gameTime, false);

                // Only saved entries get the details block.
                if (i < loadedGameSlots.Count) {
                    if (ScreenManager.LocalSaveData[loadedGameSlots[i]] != null) {
                        DrawSaveData(ScreenManager.LocalSaveData[loadedGameSlots[i]], spriteBatch, position, i);
                    }
                }

                // Fixed 116-pixel spacing between entries.
                position.Y += 116;
            }
            // The delete hint appears only while a saved game is selected, matching the X-button
            // check in HandleInput.
            if (CurrentSelection < loadedGameSlots.Count) {
                if (ScreenManager.LocalSaveData[loadedGameSlots[CurrentSelection]] != null) {
                    spriteBatch.Draw(AbaddonContent.X, new Rectangle(128, 608, 32, 32), Color.White);
                    spriteBatch.DrawString(smallFont, "Delete Saved Game", new Vector2(168, 608), Color.White);
                }
            }
            spriteBatch.End();

        }

        void NewSelected(object sender, PlayerIndexEventArgs e) {
            ScreenManager.CamapaignSaveRequested = true;
            ScreenManager.ResetData();
            ScreenManager.LocalPlayerData.LoadStoryModeAttributes(ScreenManager.Game.Content, 1);
            // The slot and mode are set after ResetData, so they are in place when LoadingScreen
            // starts the gameplay screen.
            ScreenManager.LocalGameData.CurrentSlot = freeSlot;
            ScreenManager.LocalGameData.GameMode = GameMode.Story;
            GameplayScreen gameplay = new GameplayScreen(null, false);
            LoadingFinishedScreen finish = new LoadingFinishedScreen("Press any button to continue", true);
            // Gameplay begins only after the player accepts the loading-finished screen.
            finish.Accepted += gameplay.BeginGamePlay;
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, false, gameplay, finish);
        }

        void LoadSelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.ResetData();
            ScreenManager.LocalGameData.GameMode = GameMode.Story;
            BuyLists.LoadStoryModeLists(69, ScreenManager.Game.Content);
            // The slot comes from CurrentSelection rather than the sender; every entry wired to
            // this handler is a saved entry, so the index maps through loadedGameSlots.
            SaveData.LoadGame(ScreenManager.LocalSaveData[loadedGameSlots[CurrentSelection]], ScreenManager.LocalGameData, ScreenManager.LocalPlayerData);
            ScreenManager.LocalGameData.CurrentSlot = loadedGameSlots[CurrentSelection];

            GameplayScreen gameplay = new GameplayScreen(null, false);
            LoadingFinishedScreen finish = new LoadingFinishedScreen("Press any button to continue", true);
            // This must follow SaveData.LoadGame, because CurrentLevel is only set from the save
            // at that point.
            finish.CampaignLevel = ScreenManager.LocalGameData.CurrentLevel;
            finish.Accepted += gameplay.BeginGamePlay;
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, false, gameplay, finish);
        }

        /// <summary>
        /// slot is the menu index, not the save slot, and is only used to compare with
        /// CurrentSelection for the highlight colours.
        /// </summary>
        void DrawSaveData(SaveData data, SpriteBatch spriteBatch, Vector2 position, int slot) {
            Color color = (slot == CurrentSelection) ? Color.White : Color.LightBlue;
            Color color2 = (slot == CurrentSelection)? Color.White: Color.Gray;

            position.X += 216;
            position.Y += 75;

            ContentManager content = ScreenManager.Game.Content;

            Rectangle rect = new Rectangle((int)position.X, (int)position.Y, 100, 100);
            // The ship is turned a quarter turn counterclockwise about the rectangle's top-left
            // corner, so it covers the 100 pixels above and to the right of that corner.
            if (data.ShipName != null)
                spriteBatch.Draw(content.Load<Texture2D>(BuyLists.GetShipAttributes(data.ShipName).FileName), rect, 
                                null, color2,
                                -MathHelper.PiOver2, Vector2.Zero, 
                                SpriteEffects.None, 1);

            position.Y -= 95;
            position.X += 150;

            spriteBatch.DrawString(smallFont, "Green Matter: ", position, color);
            position.X += 200;
            spriteBatch.DrawString(smallFont, ((int)data.CurrentCash).ToString(), position, color);

            position.X -= 200;
            position.Y += 50;

            spriteBatch.DrawString(smallFont, "Abaddon Armor: ", position, color);
            position.X += 200;
            // 12500 armor shows as 100%, and the value is truncated, so 6250 shows "50%" and 12499
            // shows "99%".
            float pct = (data.AbaddonArmor / 12500f) * 100;
            int percent = (int)pct;
            spriteBatch.DrawString(smallFont, percent.ToString() + "%", position, color);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
            ScreenManager.AddScreen(new MainMenuScreen(), null);
        }

        #endregion
    }
}
