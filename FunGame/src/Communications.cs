/*
 * Shows one timed message with a speaker face at the bottom of the screen. AddComunication picks a
 * face texture, rewrites and word-wraps the text through parseText, and resets the shared timers
 * lifeTime, typedTextLength and isDoneDrawing. Update ages the message and drops it after duration
 * milliseconds. Draw reveals the wrapped text a few characters per frame, then draws the face, a
 * background box and the revealed text. LoadContent must run before the first AddComunication,
 * because parseText measures words with the loaded font.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using SharedContent;

namespace FunGame
{
    /// <summary>
    /// Only one message exists at a time; adding another replaces the current one and restarts its
    /// timers.
    /// </summary>
    public class Communications // draws communications received from the commander or bosses
    {
        /// <summary>
        /// Milliseconds a message stays up, counted from when it was added, including the time
        /// spent typing it out.
        /// </summary>
        private const int duration = 7000;
        private Communication currentCommunication = null;
        private PlayerData playerData;
        private GameData gameData;

        Texture2D playerTexture;
        Texture2D commanderTexture;
        Texture2D enemyTexture;
        Texture2D bossTexture;
        Texture2D stationTexture;
        Texture2D boxTexture;
        SpriteFont font;

        /// <summary>
        /// Milliseconds since the current message was added; Update keeps adding to it even when
        /// nothing is shown, so AddComunication must zero it.
        /// </summary>
        int lifeTime;
        string typedText;
        /// <summary>
        /// Count of revealed characters kept as a double, so frames shorter than one character's
        /// delay still add up to whole characters.
        /// </summary>
        double typedTextLength;
        /// <summary>
        /// Wrap width in pixels, fixed when the object is built from ScreenManager.centerOfScreen;
        /// a center X of 640 gives (int)934.4 = 934.
        /// </summary>
        int textWidth = (int)(1.46*ScreenManager.centerOfScreen.X);
        /// <summary>
        /// Milliseconds per revealed character; zero makes Draw show the whole text in one frame.
        /// </summary>
        int delayInMilliseconds = 20;
        bool isDoneDrawing = false;

        public Communications(PlayerData playerData, GameData gameData)
        {
            this.playerData = playerData;
            this.gameData = gameData;
        }

        /// <summary>
        /// True from AddComunication until Update clears the message after duration milliseconds.
        /// </summary>
        public bool IsCommunicating
        {
            get { return (currentCommunication != null); }
        }

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            playerTexture = content.Load<Texture2D>("Images/FacePlayer");
            commanderTexture = content.Load<Texture2D>("Images/FaceCommander");
            enemyTexture = content.Load<Texture2D>("Images/FaceEnemy");
            font = content.Load<SpriteFont>("hudFont");
            boxTexture = content.Load<Texture2D>("Images/guiBox3");
        }

        public void AddComunication(CommunicationFace faceEnum, string text)
        {
            // Check if we do server-wide comm's
            if (!playerData.Communications && gameData.GameMode != GameMode.Tutorial)
            {
                return;
            }
            // Player, Enemy and Commander get their own faces, Station shares the enemy face, Boss
            // uses stationTexture when it is set and the enemy face otherwise, and any other value
            // falls back to the commander face.
            switch ((int)faceEnum)
            {
                case (int)CommunicationFace.Player:
                    currentCommunication = new Communication(playerTexture, parseText(text));
                    break;
                case (int)CommunicationFace.Enemy:
                    currentCommunication = new Communication(enemyTexture, parseText(text));
                    break;
                case (int)CommunicationFace.Station:
                    currentCommunication = new Communication(enemyTexture, parseText(text));
                    break;
                case (int)CommunicationFace.Boss:
                    currentCommunication = new Communication(stationTexture ?? enemyTexture, parseText(text));
                    break;
                case (int)CommunicationFace.Commander:
                    currentCommunication = new Communication(commanderTexture, parseText(text));
                    break;
                default:
                    currentCommunication = new Communication(commanderTexture, parseText(text));
                    break;
            }
            // Restarting all three values gives the new message its full duration and types it out
            // again from the first character.
            lifeTime = 0;
            typedTextLength = 0;
            isDoneDrawing = false;
        }

        public void Update(GameTime gameTime)
        {
            // The cast drops the fraction each frame, so at 16.67 ms per frame only 16 is counted
            // and the 7000 ms runs slightly longer in real time.
            lifeTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (lifeTime > duration && (currentCommunication != null))
            {
                currentCommunication = null;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Create the string to draw
            if (!isDoneDrawing && currentCommunication != null)
            {
                string fullString = currentCommunication.Text;
                if (delayInMilliseconds == 0)
                {
                    typedText = fullString;
                    isDoneDrawing = true;
                }
                else if (typedTextLength < fullString.Length)
                {
                    // At 60 frames per second each frame adds 16.67 / 20 = 0.83 characters, so a
                    // 100-character message is fully typed after about 2000 ms.
                    typedTextLength += gameTime.ElapsedGameTime.TotalMilliseconds / delayInMilliseconds;
                    if (typedTextLength >= fullString.Length)
                    {
                        // Clamping to the length keeps Substring from reading past the end of the
                        // text.
                        typedTextLength = fullString.Length;
                        isDoneDrawing = true;
                    }
                    typedText = fullString.Substring(0, (int)typedTextLength);
                }
            }

            if (currentCommunication != null)
            {
                // The face sits at x = 100, about 40% of the half-height below the screen center;
                // the text starts to its right, past the face width plus 50 pixels.
                Vector2 position = new Vector2(100, ScreenManager.centerOfScreen.Y*1.4f);
                Color color = new Color(256, 256, 256, 256);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                spriteBatch.Draw(currentCommunication.Face, position + new Vector2(0,20), color);
                position.X += currentCommunication.Face.Width + 50;
                // The origin is the texture center, so the 952 by 174 box is centered on (center X
                // + 70, 580).
                spriteBatch.Draw(boxTexture, new Rectangle((int)ScreenManager.centerOfScreen.X + 70, 580, 952, 174), null, Color.White, 0.0f, new Vector2(boxTexture.Width / 2, boxTexture.Height / 2), SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(font, typedText, position, color, 0, new Vector2(0, 5), 1.0f, SpriteEffects.None, 1.0f);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Replaces every "$" with the signed-in gamertag of player one, or with "Pilot" when no
        /// one is signed in, then word-wraps the text to textWidth.
        /// </summary>
        private string parseText(string text)
        {
            if (SignedInGamer.SignedInGamers[PlayerIndex.One] != null)
            {
                text = text.Replace("$", SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag);
            }
            else
            {
                text = text.Replace("$", "Pilot");
            }
            // Make sure that it fits on the screen
            string currentLine = string.Empty;
            string returnString = string.Empty;
            // Words are split on single spaces only, so existing line breaks in the text are not
            // treated as word boundaries.
            string[] wordArray = text.Split(' ');

            foreach (string word in wordArray)
            {
                // The measured line already ends in a space, so the test covers the space before
                // the word; a word wider than textWidth is never split and starts a new line on
                // its own.
                if (font.MeasureString(currentLine + word).Length() > textWidth)
                {
                    returnString = returnString + currentLine + '\n';
                    currentLine = string.Empty;
                }
                currentLine = currentLine + word + ' ';
            }

            // The last line is added unflushed and keeps its trailing space.
            return returnString + currentLine;
        }
    }
}
