/*
 * Shows a centered purchase-prompt image with a countdown line during the last 25 seconds before
 * the 480-second mark of real elapsed time, and only while ScreenManager reports trial mode. The
 * prompt fades in over 5 seconds and stays on screen until the mark is reached; after that nothing
 * is drawn. ScreenManager must be assigned before the first draw, because Draw reads its trial
 * flag and font.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
/// <summary>
/// Component for drawing the buy messages
/// </summary>
    public class TrialMessageComponent : DrawableGameComponent
    {
        /// <summary>
        /// 480 seconds of real time since the game started, compared with TotalRealTime and not
        /// with game time.
        /// </summary>
        private const double trialTimer = 60.0 * 8;            // 8 min
        /// <summary>
        /// Creates a new TrialMessageComponent class.
        /// </summary>
        /// <param name="game"></param>
        public TrialMessageComponent(Game game)
            : base(game)
        {
            // check arguments
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }
            // determine the center of the screen
            Viewport viewport = Game.GraphicsDevice.Viewport;
            // The screen center is computed once in the constructor, so later viewport changes do
            // not move the message.
            centerOfScreen = new Vector2(viewport.Width / 2, viewport.Height / 2);
        }
        public ScreenManager ScreenManager{get;set;}
        /// <summary>
        /// Load the message
        /// </summary>
        protected override void LoadContent()
        {
            // load the sprite batch
            spriteBatch = new SpriteBatch(GraphicsDevice);
            ContentManager content = Game.Content;
            messageTexture = content.Load<Texture2D>("Images/trialMessage"); 
        }

        private Texture2D messageTexture;
        private const double fadeTime = 15;
        private const double opaqueTime = 10;
        private SpriteBatch spriteBatch;
        private Vector2 centerOfScreen;
        /// <summary>
        /// Draws the component.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {

            // The window opens at 480 - (15 + 10) = 455 seconds.
            if (gameTime.TotalRealTime.TotalSeconds > trialTimer - (fadeTime + opaqueTime))
            {
                // ScreenManager is only read inside the time window, so it may still be unset
                // before 455 seconds.
                if (gameTime.TotalRealTime.TotalSeconds < trialTimer && ScreenManager.IsTrialMode)
                {
                    double totalTime = 5;
                    // Seconds since the window opened, used for the fade-in: at 457.5 s this is
                    // 2.5, giving alpha 0.5.
                    double timeLeftInTrial = (gameTime.TotalRealTime.TotalSeconds - (trialTimer - (fadeTime + opaqueTime)));
                    // Seconds until the 480-second mark; at 460 s the text reads 20 seconds,
                    // truncated toward zero by the int cast.
                    double timeLeftToRemove = trialTimer - gameTime.TotalRealTime.TotalSeconds;
                    string trialTimerMessage = "Option to remove this message available in " + ((int)timeLeftToRemove).ToString() + " seconds.";
                    // Alpha reaches 1 five seconds after the window opens, at 460 s; later values
                    // go above 1.
                    float alpha = (float)(timeLeftInTrial / totalTime);
                    Color drawColor = new Color(1, 1, 1, alpha);
                    spriteBatch.Begin();
                    spriteBatch.Draw(
                        messageTexture, centerOfScreen, null, drawColor, 0.0f,
                        new Vector2(messageTexture.Width,messageTexture.Height)/2f, 1, SpriteEffects.None, 1);
                    // The countdown is centered 170 pixels below the screen center, with the
                    // measured string size halved as its origin, and it is drawn fully white
                    // without the fade.
                    spriteBatch.DrawString(ScreenManager.MediumFont, trialTimerMessage, centerOfScreen + new Vector2(0, 170), Color.White, 0, ScreenManager.MediumFont.MeasureString(trialTimerMessage)/2, 1, SpriteEffects.None, 1);
                    spriteBatch.End();
                }
            }
            

        }
    }
}
