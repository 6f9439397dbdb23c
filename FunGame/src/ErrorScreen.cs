/*
 * Shows an exception's message and stack trace as word-wrapped text on a cleared screen, and
 * closes when B is pressed. The constructor builds the text once. Each Draw rewraps it with the
 * screen manager's small font. HandleInput exits the screen and then forces a garbage collection.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FunGame
{
    /// <summary>
    /// The error screen shows the details of an exception
    /// that happened during gameplay.
    /// </summary>
    class ErrorScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Built once in the constructor and rewrapped by parseText on every Draw.
        /// </summary>
        string displayString;
        private Vector2 messageStartPos = new Vector2(128, 72);
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ErrorScreen(Exception exception)
        {
            displayString = "Error during gameplay!\n\n" + exception.Message + "\n\n" + exception.StackTrace + "\n\nGAME PROGRAMMING FAIL:  The developer sucks.  Help him out by taking a picture of this and go to the forums at www.gameforums.example. \n\n Press B to continue";
        }
        /// <summary>
        /// Greedy wrap: words split on spaces are appended until the measured width of the current
        /// line plus the next word exceeds 1000 pixels, then that line is flushed with a newline. A
        /// single word wider than 1000 stays unbroken on its own line, and each word keeps a
        /// trailing space.
        /// </summary>
        private string parseText(string text)
        {
            string line = string.Empty;
            string returnString = string.Empty;
            string[] wordArray = text.Split(' ');

            foreach (string word in wordArray)
            {
                if (ScreenManager.SmallFont.MeasureString(line + word).Length() > 1000)
                {
                    returnString = returnString + line + '\n';
                    line = string.Empty;
                }
                line = line + word + ' ';
            }
            return returnString + line;
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, closing the error screen when B is pressed.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
            PlayerIndex playerIndex;
            // The press is checked only for ControllingPlayer, and the index of the pad that
            // pressed B is passed on to OnCancel.
            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
                GC.Collect();
            }            
                      
        }

        /// <summary>
        /// Closes the error screen.
        /// </summary>
        protected void OnCancel(PlayerIndex playerIndex)
        {            
            ExitScreen();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the error message.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Game game = ScreenManager.Game;
            // Clearing the whole back buffer hides any screens drawn beneath, so only the message
            // shows.
            game.GraphicsDevice.Clear(Color.TransparentBlack);

            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;            
            
            spriteBatch.Begin();            
            spriteBatch.DrawString(this.ScreenManager.SmallFont, parseText(displayString), messageStartPos, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
