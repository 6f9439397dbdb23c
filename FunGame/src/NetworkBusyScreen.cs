using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using FunGame;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace FunGame
{
    /// <summary>
    /// A screen that sits on the top of the screen stack marking it as busy while an asynchronous
    /// operation finishes. The screen automatically kills itself off once the operation is completed.
    /// </summary>
    internal class NetworkBusyScreen : GameScreen
    {

        #region Event Handler

        /// <summary>
        /// Event signaling when the operation with which this screen is associated has completed
        /// </summary>
        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        #endregion

        #region Fields
        /// <summary>
        /// Set to null once the operation has been reported, so OperationCompleted is raised only
        /// once even though Update keeps running during the transition off.
        /// </summary>
        IAsyncResult asyncResult;
        Texture2D gradientTexture;
        TimeSpan loadAnimationTimer;
        #endregion

        #region Initialization


        /// <summary>
        /// Creates a new instance of the NetworkBusyScreen.
        /// </summary>
        public NetworkBusyScreen(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
            // flag that there is no need for the game to transition off when the
            // information message is present, since the main menu is background is actually
            // off screen
            IsPopup = true;

            // we transition on and off quickly.
            TransitionOnTime = TimeSpan.FromSeconds(0.1f);
            TransitionOffTime = TimeSpan.FromSeconds(0.2f);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("images/messageBox");
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the screen. Once the operation has completed, raises OperationCompleted
        /// and exits the screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
            bool coveredByOtherScreen, bool stillActive)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
            // A null operation never counts as completed here, so the screen then stays until it
            // is removed some other way.
            if (asyncResult != null && asyncResult.IsCompleted)
            {
                // Handlers run synchronously, before the screen starts exiting.
                if (OperationCompleted != null)
                {
                    OperationCompleted(this, new OperationCompletedEventArgs(asyncResult));
                }

                ExitScreen();
                asyncResult = null;
            }
        }

        /// <summary>
        /// Draw method for NetworkBusyScreen. Draws the busy message with animated
        /// dots on a background box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // we will be drawing with the sprite batch from the screen manager
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // grab the font for the message
            SpriteFont font = ScreenManager.MediumFont;
            // set up the string to draw and measure it's size
            string busyMessage = Resources.NetworkBusy;

            // get the screensize to help center our text 
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(busyMessage);
            // Centres the text in the viewport. The box below extends 64 pixels left and right and
            // 16 above and below, hence the +128 and +32.
            Vector2 textPosition = (viewportSize - textSize) / 2f;

            // create a background rectangle to fit the text and the border
            Rectangle backgroundRectangle = new Rectangle(
                (int)textPosition.X - 64,
                (int)textPosition.Y - 16,
                (int)textSize.X + 128,
                (int)textSize.Y + 32);

            // compute the color to draw in, which fades with the screen transition.
            Color textColor = new Color(255, 255, 255, (int)TransitionAlpha);


            // Start the spriteBatch and draw the rectangle
            spriteBatch.Begin();
            // The box and the text share the transition alpha, so both fade together.
            spriteBatch.Draw(gradientTexture, backgroundRectangle, textColor);
            // Advanced in Draw, so the dots only move on frames that are drawn.
            loadAnimationTimer += gameTime.ElapsedGameTime;
            // Five steps per second, cycling through 0, 1 and 2 dots. At 0.5 s it shows two dots
            // and at 0.6 s none, so one cycle lasts 0.6 s.
            int i = (int)(loadAnimationTimer.TotalSeconds * 5) % 3;
            // The dots are appended after the text was measured and placed, so neither the box nor
            // the start of the text moves as they appear.
            busyMessage += new string('.', i);
            spriteBatch.DrawString(font, busyMessage, textPosition, textColor);

            spriteBatch.End();
        }

        #endregion
    }
}
