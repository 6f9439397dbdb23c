/*
 * Shows the credits image over a backdrop that opens up once the screen becomes active, and
 * returns to the main menu on select or cancel. Update advances activeTime only while the screen
 * is Active and plays the on sound once activeTime passes expandTime. Draw derives every animation
 * value from that one clock: the backdrop widens over the first 0.25 s, opens vertically over the
 * next 0.25 s, and the credits image slides in horizontally along bounceCurve.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    internal class CreditScreen : GameScreen
    {
        private const float transitionTime = 1f;

        Texture2D CreditTexture;
        /// <summary>
        /// Maps 1 - activeTime to a horizontal offset. At activeTime 0.01 it reads close to -4000,
        /// so the image starts far to the left. At 0.875 it reads 50, a small overshoot, and at 1.0
        /// it reads 0, centred.
        /// </summary>
        private Curve bounceCurve = new Curve();
        private CurveKey key0 = new CurveKey(0f, 0f);
        private CurveKey key1 = new CurveKey(0.125f, 50f);
        private CurveKey key2 = new CurveKey(1f, -4000f);
        private Vector2 curveDelta = Vector2.Zero;
        private Texture2D backTexture;
        private double activeTime = 0.009999999776482582;
        private const double expandTime = 0.25;
        private const double expand2Time = 0.25;
        private bool playSound;

        public CreditScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.0);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.0);
            this.bounceCurve.Keys.Add(this.key0);
            this.bounceCurve.Keys.Add(this.key1);
            this.bounceCurve.Keys.Add(this.key2);
        }

        public override void LoadContent()
        {
            var contentManager = this.ScreenManager.Game.Content;
            this.CreditTexture = contentManager.Load<Texture2D>(@"Images/credits");
            backTexture = this.ScreenManager.Game.Content.Load<Texture2D>(@"images\pilotinfohalf");
            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);

            if (this.ScreenState == ScreenState.Active)
            {
                activeTime += gameTime.ElapsedGameTime.TotalSeconds;
            }

            // playSound latches, so the sound plays once per instance, on the first update where
            // activeTime exceeds 0.25.
            if (!playSound && (activeTime > expandTime))
            {
                ScreenManager.AudioManager.PlaySound("ScreenOn");
                playSound = true;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            var color = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha, TransitionAlpha);
            var spriteBatch = ScreenManager.SpriteBatch;
            // Past one second the argument drops below the first key, and the curve's default
            // constant pre-loop holds the offset at 0.
            curveDelta.X = bounceCurve.Evaluate((float)((1 - activeTime)));

            float expandAmount = MathHelper.Clamp((float)(activeTime / expandTime), 0.0f, 1.0f);
            // Example: activeTime 0.375 gives expandAmount 1 and expand2Amount 0.5, so width is
            // 1280 and height is 117 (235 × 0.5, truncated).
            float expand2Amount = 1.0f - MathHelper.Clamp((float)((activeTime - expandTime) / expand2Time), 0.0f, 1.0f);

            int width = (int)(1280 * expandAmount);
            int height = (int)(235f * expand2Amount);

            spriteBatch.Begin();

            // The top half spans y from height to 360, so as height falls from 235 to 0 it grows
            // upward from the centre line; its source is the same-width strip from the texture's
            // top rows.
            this.ScreenManager.SpriteBatch.Draw(backTexture, new Rectangle(640 - width / 2, height, width, 360 - height), new Rectangle(640 - width / 2, 0, width, 360 - height), Color.White);
            // The bottom half reuses that source strip flipped vertically and spans 360 to 720 -
            // height, so the two halves mirror about y = 360.
            this.ScreenManager.SpriteBatch.Draw(backTexture, new Rectangle(640 - width / 2, 360, width, 360 - height), new Rectangle(640 - width / 2, 0, width, 360 - height), Color.White, 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);

            spriteBatch.Draw(CreditTexture, ScreenManager.centerOfScreen+curveDelta, null, color, 0.0f, new Vector2(CreditTexture.Width / 2, CreditTexture.Height / 2), 1f, SpriteEffects.None, 0.0f);
            
            spriteBatch.End();

            base.Draw(gameTime);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // Null accepts input from any player; the index of the pad that pressed is passed on
            // to the new main menu.
            if (input.IsMenuCancel(null, out playerIndex) || input.IsMenuSelect(null, out playerIndex))
            {
                this.ExitScreen();
                this.ScreenManager.AddScreen(new MainMenuScreen(), playerIndex);
            }
        }
    }
}
