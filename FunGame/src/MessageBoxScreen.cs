/*
 * A modal popup that appends the button hints to its message, darkens the screens beneath it and
 * draws the text over a stretched background texture. Pressing select raises Accepted with the
 * index of the player who pressed it, then closes the screen. Pressing cancel closes it without
 * raising anything. Subscribers must attach to Accepted before input arrives.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    /// <summary>
    /// A popup message box. A accepts it and raises Accepted, B closes it.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        Texture2D gradientTexture;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;

        #endregion

        #region Initialization

        public MessageBoxScreen(string message)
        {
            // The hints become part of the measured text, so the background box grows to fit them.
            this.message = message + "\nA: OK     B: Cancel";

            // As a popup it leaves the screens beneath it in place, which Draw then darkens.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            gradientTexture = ScreenManager.Game.Content.Load<Texture2D>("images/messageBox");
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // The out parameter gives the player who actually pressed the button, and that player
            // is passed on in the event.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Accepted is raised before ExitScreen, so handlers run while this screen is still
                // on the stack.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the message centred on a box 64 pixels wider and 16 pixels taller on each side.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.MediumFont;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // Centres the text. For example, a 1280x720 viewport and a 400x100 text give position
            // (440, 310) and a background rectangle of (376, 294, 528, 132).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 64, (int)textPosition.Y - 16,
                                                          (int)textSize.X + 128, (int)textSize.Y + 32);

            // White leaves the texture and the text uncoloured, and the transition alpha fades
            // both in and out with the screen.
            Color color = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);

            spriteBatch.Begin();
            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);
            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.End();
        }

        #endregion
    }
}
