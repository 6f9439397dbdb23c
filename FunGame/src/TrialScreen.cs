/*
 * Shows a popup over the game that lists what the full version adds and lets the player buy it or
 * close it. Update advances activeTime while the screen is active, and Draw uses that one value to
 * open a mirrored backdrop, slide the text in along bounceCurve and place the button hints.
 * HandleInput checks whether the pressing controller can buy before opening the marketplace, and
 * otherwise shows a message box for a known failure. The layout uses fixed positions on a 1280 by
 * 720 area.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    /// <summary>
    /// The trial screen comes up over the top of the game,
    /// listing what the full version offers and letting the player purchase it or continue.
    /// </summary>
    class TrialScreen : MenuScreen
    {
        #region Fields
        const float transitionTime = 1;
        Texture2D backTexture;
        Vector2 curveDelta = Vector2.Zero;
        /// <summary>
        /// Maps (1 - activeTime) to a horizontal text offset: -4000 at 1, 50 at 0.125 and 0 at 0,
        /// so the text starts far off to the left and overshoots slightly before settling.
        /// </summary>
        Curve bounceCurve = new Curve();
        CurveKey key0 = new CurveKey(0, 0);
        CurveKey key1 = new CurveKey(0.125f, 50);
        CurveKey key2 = new CurveKey(1, -4000);
        const double expandTime = 0.25;
        const double expand2Time = 0.25;
        bool playSound;
        /// <summary>
        /// Seconds spent in the Active state, which drives every part of the opening animation. It
        /// starts just above zero so the first frame already has a small width.
        /// </summary>
        double activeTime = 0.01f;
        string mainString1 = "Abaddon: Retribution Trial Mode";
        string mainString2 = "Purchase the full version to get: ";
        string string1 = "- Online multiplayer including a PvP (Player versus Player) deathmatch mode.";
        string string2 = "- Access to 'Assault' and 'Practice' game modes.";
        string string3 = "- Access to all campaign levels.";
        string string4 = "- More ships, weapons and abilities!";
        string websiteString = "Join the community at game-community.example";
        float Xpos = 128;
        #endregion
        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public TrialScreen()
            : base(Resources.MainMenu, false)
        {
            // Zero transition times make the screen Active at once, so activeTime starts counting
            // on the first update.
            IsPopup = true;
            UseMenuBox = false;
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);
            // Keys are added in time order, so the curve runs from 0 through the overshoot to
            // -4000.
            bounceCurve.Keys.Add(key0);
            bounceCurve.Keys.Add(key1);
            bounceCurve.Keys.Add(key2);
        }
        public override void LoadContent()
        {
            // The top half of the backdrop comes from this texture; Draw mirrors it to build the
            // bottom half.
            backTexture = ScreenManager.Game.Content.Load<Texture2D>("images\\pilotinfohalf");
            base.LoadContent();
        }
        #endregion
        #region Handle Input
        /// <summary>
        /// Responds to user input, opening the marketplace or closing the screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (input.IsTabMenuSelect(ControllingPlayer, out playerIndex))
            {
                this.ExitScreen();
            }
            // Before opening the marketplace, CanPlayerBuyGame checks whether this controller can
            // buy. If not, it sets failure to the reason.
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex))
            {
                PurchaseFailure failure =  PurchaseFailure.None;
                if (Extensions.CanPlayerBuyGame(playerIndex, ref failure))
                {
                    Guide.ShowMarketplace(playerIndex);
                }
                else if (failure == PurchaseFailure.NotSignedIn)
                {
                    this.ScreenManager.AddScreen(new MessageBoxScreen("Please sign in first!"), playerIndex);
                }
                else if (failure == PurchaseFailure.Privileges)
                {
                    this.ScreenManager.AddScreen(new MessageBoxScreen("This controller has insufficient privileges to purchase game!"), playerIndex);
                }
            }
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                this.ExitScreen();
            }
        }
        #endregion
        #region Update and Draw
        /// <summary>
        /// Advances the screen's animation time and plays the opening sound once.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            // Time advances only while the screen is Active, so the animation pauses while the
            // screen is still transitioning.
            if (ScreenState == ScreenState.Active)
                activeTime += gameTime.ElapsedGameTime.TotalSeconds;
            // The sound plays once, when activeTime passes expandTime and the backdrop reaches
            // full width.
            if (!playSound && activeTime > expandTime)
            {
                ScreenManager.AudioManager.PlaySound("ScreenOn");
                playSound = true;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }
        /// <summary>
        /// Draws the trial screen. This darkens down the screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draw the animated box
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            var viewportSize = new Vector2(viewport.Width, viewport.Height);
            viewportSize.X = viewportSize.X * 0.5f;
			ScreenManager.FadeBackBufferToBlack(200);
            Color backgroundColor = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha, TransitionAlpha);

            // For example, when activeTime is 0.875 the argument is 0.125, giving an offset of 50
            // px. At 1 second the argument reaches 0, giving an offset of 0. After that the
            // curve's default constant pre-loop keeps the offset at 0.
            curveDelta.X = bounceCurve.Evaluate((float)(1 - activeTime));
            // The width grows from 0 to 1 over the first 0.25 s. At 0.125 s it is 0.5, which gives
            // a strip 640 px wide centred on x = 640.
            float width = MathHelper.Clamp((float)((activeTime) / expandTime), 0, 1.0f);
            // The height stays at 1 until 0.25 s, then falls to 0 by 0.5 s. At 0.375 s it is 0.5,
            // which makes currentPictureHeight 117.
            float height = 1 - MathHelper.Clamp((float)((activeTime - expandTime) / expand2Time), 0, 1.0f);
            int currentPictureWidth = (int)(1280 * width);
            int currentPictureHeight = (int)(235 * height);

            SpriteFont f2 = ScreenManager.MediumFont;
            SpriteFont f = ScreenManager.Font;
            ScreenManager.SpriteBatch.Begin();
            // The top half fills the area from y = currentPictureHeight down to 360, so as the
            // height falls from 235 to 0 it opens upward from the centre line.
            ScreenManager.SpriteBatch.Draw(backTexture, new Rectangle(640 - currentPictureWidth / 2, currentPictureHeight, currentPictureWidth, 360 - currentPictureHeight),
                new Rectangle(640 - currentPictureWidth / 2, 0, currentPictureWidth, 360 - currentPictureHeight), Color.White);
            // The bottom half is the same source rows, flipped and drawn from y = 360 downward, so
            // the panel opens symmetrically around the middle of the screen.
            ScreenManager.SpriteBatch.Draw(backTexture, new Rectangle(640 - currentPictureWidth / 2,360, currentPictureWidth, 360 - currentPictureHeight),
                new Rectangle(640 - currentPictureWidth / 2, 0, currentPictureWidth, 360 - currentPictureHeight), Color.White, 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);

            float yPos = 150;
            // Half the measured width is subtracted so the title is centred on x = 640.
            float mainStringPos = f.MeasureString(mainString1).X/2;
            ScreenManager.SpriteBatch.DrawString(f, mainString1, new Vector2(640-mainStringPos, yPos) + curveDelta, Color.White);
            yPos += 80;

            ScreenManager.SpriteBatch.DrawString(f2, mainString2, new Vector2(Xpos, yPos) + curveDelta, Color.White);
            yPos += 50;
            ScreenManager.SpriteBatch.DrawString(f2, string1, new Vector2(Xpos, yPos) + curveDelta, Color.White);
            yPos += 40;
            ScreenManager.SpriteBatch.DrawString(f2, string2, new Vector2(Xpos, yPos) + curveDelta, Color.White);
            yPos += 40;
            ScreenManager.SpriteBatch.DrawString(f2, string3, new Vector2(Xpos, yPos) + curveDelta, Color.White);
            yPos += 40;
            ScreenManager.SpriteBatch.DrawString(f2, string4, new Vector2(Xpos, yPos) + curveDelta, Color.White);
            yPos += 150;

            ScreenManager.SpriteBatch.DrawString(f2, websiteString, new Vector2(Xpos, yPos) + curveDelta, Color.White);

            // The button hints are rebuilt every frame and take the same curveDelta, so they slide
            // in with the text.
            TabMenuLabel tabMenuItem = new TabMenuLabel(Color.Black, "Purchase:", 0, this);
            tabMenuItem.Position = new Vector2(128, 624) + curveDelta;
            tabMenuItem.Draw(gameTime);
            TabMenuPicture p = new TabMenuPicture(new Vector2(32, 32), 0, this);
            p.Texture = AbaddonContent.X;
            // The button picture sits 5 px to the right of the label's measured width and 16 px
            // higher.
            p.Position = tabMenuItem.Position + new Vector2(tabMenuItem.GetWidth(this) + 5, -16);
            p.Draw(gameTime);

            tabMenuItem = new TabMenuLabel(Color.Black, "Continue:", 0, this);
            tabMenuItem.Position = new Vector2(400, 624) + curveDelta;
            tabMenuItem.Draw(gameTime);
            p = new TabMenuPicture(new Vector2(32, 32), 0, this);
            p.Texture = AbaddonContent.A;
            p.Position = tabMenuItem.Position + new Vector2(tabMenuItem.GetWidth(this) + 5, -16);
            p.Draw(gameTime);
            ScreenManager.SpriteBatch.End();

            // The base class draws after the custom content, on top of it.
            base.Draw(gameTime);
        }

        #endregion

        /// <summary>
        /// Cancel closes the screen in the same way as the cancel input in HandleInput.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            this.ExitScreen();
        }
    }
}
