/*
 * A popup options screen that wraps an OptionMenu and animates its own entrance. Built-in
 * transitions are set to zero; instead, activeTime grows only while the screen is Active and
 * drives every effect. It plays a sound once activeTime passes expandTime, widens and then opens a
 * mirrored background panel, and slides the menu and controller picture along a bounce curve.
 * Input is forwarded to the menu. On cancel the screen exits, can reopen the main menu, and asks
 * for a save. The mainMenu flag decides both the return to the main menu and how dark the backdrop
 * fades.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    class OptionScreen : MenuScreen
    {
        const float transitionTime = 1.0f;
        const double expandTime = 0.25f;
        const double expand2Time = 0.25f;

        private OptionMenu oMenu;
        private Texture2D backTexture;
        bool playSound = false;

        bool returnToMainMenu = true;

        Vector2 curveDelta = Vector2.Zero;
        /// <summary>
        /// The curve is read at 1 - activeTime. At activeTime 0.01 the input is 0.99, which sits
        /// near the -4000 key, so the menu starts far to the left. It overshoots to +50 at
        /// activeTime 0.875 and reaches 0 at activeTime 1. After that the default constant
        /// post-loop holds it at 0.
        /// </summary>
        Curve bounceCurve = new Curve();
        CurveKey key0 = new CurveKey(0, 0);
        CurveKey key1 = new CurveKey(0.125f, 50);
        CurveKey key2 = new CurveKey(1.0f, -4000);

        /// <summary>
        /// Starts slightly above zero rather than at exactly zero.
        /// </summary>
        double activeTime = 0.01f;

        public OptionScreen(bool mainMenu)
            : base(Resources.MainMenu, false)
        {
            oMenu = new OptionMenu(0, this, mainMenu);
            this.returnToMainMenu = mainMenu;

            // With zero transition times the screen appears at once, and the activeTime animation
            // supplies all the motion.
            IsPopup = true;
            this.UseMenuBox = false;

            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0);

            bounceCurve.Keys.Add(key0);
            bounceCurve.Keys.Add(key1);
            bounceCurve.Keys.Add(key2);
        }

        public override void LoadContent()
        {
            oMenu.LoadContent();
            backTexture = this.ScreenManager.Game.Content.Load<Texture2D>("images\\pilotinfohalf");

            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                oMenu.MenuUp(true);
            }
            if (input.IsMenuDown(ControllingPlayer))
            {
                oMenu.MenuDown(true);
            }
            // Up and down call the menu with true; left and right are polled with held checks and
            // call it with false.
            if (input.IsMenuRightHeld(ControllingPlayer))
            {
                oMenu.MenuRight(false);
            }
            if (input.IsMenuLeftHeld(ControllingPlayer))
            {
                oMenu.MenuLeft(false);
            }
            PlayerIndex playerIndex;
            if (input.IsTabMenuSelect(ControllingPlayer, out playerIndex))
            {
                oMenu.Select(playerIndex);
            }
            // The X button triggers the menu's second select action, separate from the normal
            // select.
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex))
            {
                oMenu.Select2(playerIndex);
            }
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                
                // The main menu is added only when this screen was opened from it. The screen then
                // exits and flags player data for saving.
                if (this.returnToMainMenu)
                {
                    MainMenuScreen menu = new MainMenuScreen();
                    this.ScreenManager.AddScreen(menu, playerIndex);
                }

                ExitScreen();
                this.ScreenManager.LocalPlayerData.NeedsToBeSaved = true;
                this.ScreenManager.GameSaveRequested = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            // Because time only builds up while Active, the animation stays paused while the
            // screen is transitioning.
            if (ScreenState == ScreenState.Active)
                activeTime += gameTime.ElapsedGameTime.TotalSeconds;

            // playSound makes the sound fire once, as soon as activeTime passes 0.25 seconds.
            if (!playSound && activeTime > expandTime)
            {
                ScreenManager.AudioManager.PlaySound("ScreenOn");
                playSound = true;
            }
            oMenu.Update(gameTime);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 vCenter = viewportSize;
            vCenter.X *= 0.5f;
            Color backColor = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha, TransitionAlpha);

            curveDelta.X = bounceCurve.Evaluate((float)(1 - activeTime));

            // The panel widens during the first 0.25 seconds and then opens vertically during the
            // next 0.25. At activeTime 0.125, widthExtent is 640 and startExtent is 235. At 0.375,
            // widthExtent is 1280 and startExtent is about 117.
            float expandPercent = MathHelper.Clamp((float)(activeTime / expandTime), 0, 1);
            float expand2Percent = 1 - MathHelper.Clamp((float)((activeTime - expandTime) / expandTime), 0, 1);
            int widthExtent = (int)(1280 * expandPercent);
            int startExtent = (int)(235 * expand2Percent);

            // Placeholder graphics
            Texture2D controllerTexture = AbaddonContent.controller1;
            // These checks run in order, so the last matching movement type picks the picture; if
            // none match, controller1 stays.
            if (XInputHelper.XGamePad.CurrentStatus.CurrentMovementType == MovementType.SingleAxisRotation)
            {
                controllerTexture = AbaddonContent.controller3;
            }
            if (XInputHelper.XGamePad.CurrentStatus.CurrentMovementType == MovementType.Independent)
            {
                controllerTexture = AbaddonContent.controller2;
            }
            if (XInputHelper.XGamePad.CurrentStatus.CurrentMovementType == MovementType.PointAndThrust)
            {
                controllerTexture = AbaddonContent.controller1;
            }

            // When the screen is not returning to the main menu, the backdrop fades to 9/10 of
            // TransitionAlpha instead of 5/6.
            if (returnToMainMenu)
                this.ScreenManager.FadeBackBufferToBlack((TransitionAlpha * 5) / 6);
            else
                this.ScreenManager.FadeBackBufferToBlack((TransitionAlpha * 9) / 10);
            Vector2 origin = new Vector2(0, controllerTexture.Height / 2);
            this.ScreenManager.SpriteBatch.Begin();
            // The top half fills from startExtent down to y = 360. The bottom half uses the same
            // source, flipped, from 360 down to 720 - startExtent, so the panel opens outward from
            // the middle. The source width matches the destination width, so the texture is
            // cropped rather than stretched.
            this.ScreenManager.SpriteBatch.Draw(backTexture, new Rectangle(640 - widthExtent / 2, startExtent, widthExtent, 360 - startExtent), new Rectangle(640 - widthExtent / 2, 0, widthExtent, 360 - startExtent), Color.White);
            this.ScreenManager.SpriteBatch.Draw(backTexture, new Rectangle(640 - widthExtent / 2, 360, widthExtent, 360 - startExtent), new Rectangle(640 - widthExtent / 2, 0, widthExtent, 360 - startExtent), Color.White, 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);
            // The menu receives the same curve offset as the controller picture, so they slide
            // together.
            oMenu.DeltaPosition = curveDelta;
            oMenu.Draw(gameTime);
            // The origin is half the picture's height and vCenter.Y is the full viewport height,
            // so the picture is centered vertically at half the viewport, 80 pixels from the left.
            this.ScreenManager.SpriteBatch.Draw(controllerTexture, new Vector2(80, vCenter.Y / 2) - origin + curveDelta, backColor);

            this.ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }

        public override void DrawGlow(GameTime gameTime)
        {
            this.ScreenManager.SpriteBatch.Begin();
            oMenu.DrawGlow(gameTime);
            this.ScreenManager.SpriteBatch.End();

            base.DrawGlow(gameTime);
        }


        /// <summary>
        /// This handler exits first and only then adds the main menu, and unlike the input path it
        /// does not request a save.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
            if (returnToMainMenu)
            {
                this.ScreenManager.AddScreen(new MainMenuScreen(), null);
            }
        }
        
    }
}
