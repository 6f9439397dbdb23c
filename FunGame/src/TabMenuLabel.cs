/*
 * Draws a text label in several styles with fonts from the screen's ScreenManager: left-anchored
 * small text with an optional typewriter reveal, centered medium or large text, and medium text
 * with a one-pixel outline. The text is kept twice. The raw labelString is used for measuring, and
 * parsedText is used for drawing; parsedText holds the word-wrapped form once LineWidth is set.
 * The typewriter state advances inside Draw from the frame's elapsed time, and ResetTypedText
 * starts it over.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace FunGame
{
    public class TabMenuLabel: ScreenMenuItem
    {
        Color borderColor;
        string labelString;
        /// <summary>
        /// Text actually drawn; it equals labelString until LineWidth wraps it with newline
        /// characters.
        /// </summary>
        string parsedText;
        bool outline = true;
        int lineWidth;
        bool isDoneDrawing;

        int delayInMilliseconds = 10;
        /// <summary>
        /// Count of characters revealed so far, kept fractional so short frames still add up.
        /// </summary>
        double typedTextLength;

        public string LabelString
        {
            get
            {
                return labelString;
            }
            set
            {
                // Assigning new text drops any earlier wrapping, so LineWidth has to be set again
                // afterwards for the new text to wrap.
                labelString = value;
                parsedText = value;
            }
        }
        public bool TypingText { get; set; }

        public int LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
                // Wrapping is recomputed only here, with the small font, from whatever labelString
                // holds at this moment.
                parsedText = parseText(labelString, screen);
            }
        }

        public float Scale { get; set; }

        public bool OutLine
        {
            get
            {
                return outline;
            }
            set
            {
                outline = value;
            }
        }

        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
            }
        }

        public TabMenuLabel(Color borderColor, string labelString, int index, GameScreen screen)
            : base(index, screen)
        {
            this.borderColor = borderColor;
            this.labelString = labelString;
            this.parsedText = labelString;
            Scale = 1;
        }

        public void ResetTypedText()
        {
            typedTextLength = 0;
            isDoneDrawing = false;
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager sm = screen.ScreenManager;
            SpriteBatch spriteBatch = sm.SpriteBatch;
            SpriteFont font = sm.SmallFont;
            // An origin half a line down centers the text vertically on position while keeping it
            // left-anchored; the origin is scaled along with the text.
            Vector2 origin = (new Vector2(0, font.LineSpacing / 2)) * Scale;

            string drawString = parsedText;

            if (!isDoneDrawing && TypingText)
            {
                if (delayInMilliseconds == 0)
                {
                    drawString = parsedText;
                    isDoneDrawing = true;
                }
                else if (typedTextLength < parsedText.Length)
                {
                    // Reveals one character per delayInMilliseconds of game time. With the delay
                    // of 10 and a 16.7 ms frame, about 1.67 characters are added, and the cast
                    // below truncates this to whole characters.
                    typedTextLength += gameTime.ElapsedGameTime.TotalMilliseconds / delayInMilliseconds;

                    if (typedTextLength >= parsedText.Length)
                    {
                        typedTextLength = parsedText.Length;
                        // Once finished, later draws skip this block and show the full parsedText
                        // until ResetTypedText is called.
                        isDoneDrawing = true;
                    }
                    drawString = parsedText.Substring(0, (int)typedTextLength);
                }
            }

            spriteBatch.DrawString(font, drawString, position, color, 0, origin, Scale, SpriteEffects.None, 1);
        }

        public void DrawCentered(GameTime gameTime)
        {
            ScreenManager sm = screen.ScreenManager;
            SpriteBatch spriteBatch = sm.SpriteBatch;
            SpriteFont font = sm.MediumFont;
            Vector2 origin = (new Vector2(font.MeasureString(parsedText).X / 2, font.LineSpacing / 2)) * Scale;

            spriteBatch.DrawString(font, parsedText, position, color, 0, origin, Scale, SpriteEffects.None, 1);
        }

        public void DrawLobby(GameTime gameTime)
        {
            ScreenManager sm = screen.ScreenManager;
            SpriteBatch spriteBatch = sm.SpriteBatch;
            SpriteFont font = sm.MediumFont;
            Vector2 origin = Vector2.Zero;

            // Draws the text in borderColor at the eight one-pixel offsets around position,
            // skipping the center, so the final draw on top appears outlined.
            for (int y = -1; y < 2; y++)
            {
                for (int x = -1; x < 2; x++)
                {
                    if (x != 0 || y != 0)
                    {
                        Vector2 borderPosition = position;
                        borderPosition.X += x;
                        borderPosition.Y += y;
                        spriteBatch.DrawString(font, parsedText, borderPosition, borderColor, 0, origin, Scale, SpriteEffects.None, 0);
                    }
                }
            }

            spriteBatch.DrawString(font, parsedText, position, color, 0, origin, Scale, SpriteEffects.None, 1);
        }

        public void DrawCenteredBig(GameTime gameTime)
        {
            ScreenManager sm = screen.ScreenManager;
            SpriteBatch spriteBatch = sm.SpriteBatch;
            SpriteFont font = sm.Font;
            Vector2 origin = (new Vector2(font.MeasureString(parsedText).X / 2, font.LineSpacing / 2)) * Scale;

            spriteBatch.DrawString(font, parsedText, position, color, 0, origin, Scale, SpriteEffects.None, 1);
        }

        public void DrawBig(GameTime gameTime)
        {
            ScreenManager sm = screen.ScreenManager;
            SpriteBatch spriteBatch = sm.SpriteBatch;
            SpriteFont font = sm.Font;
            Vector2 origin = Vector2.Zero;

            // Uses a fixed scale of 0.9 instead of Scale.
            spriteBatch.DrawString(font, parsedText, position, color, 0, origin, .9f, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Estimates the wrapped height from the raw text: the length of the measured size vector
        /// is divided by lineWidth, truncated, and one line is added. A 250-pixel measure with
        /// lineWidth 100 gives 3 lines of small-font spacing, and lineWidth 0 gives one line.
        /// </summary>
        public virtual int GetHeight(GameScreen screen)
        {
            if (lineWidth == 0)
                return screen.ScreenManager.SmallFont.LineSpacing;
            else
                return screen.ScreenManager.SmallFont.LineSpacing * ((int)(screen.ScreenManager.SmallFont.MeasureString(labelString).Length() / lineWidth) + 1);
        }

        public virtual float GetWidth(GameScreen screen)
        {
            return screen.ScreenManager.SmallFont.MeasureString(labelString).X;
        }

        public virtual float GetWidthLobby(GameScreen screen)
        {
            return screen.ScreenManager.MediumFont.MeasureString(labelString).X;
        }

        public virtual Vector2 GetParsedWidth(GameScreen screen)
        {
            return screen.ScreenManager.SmallFont.MeasureString(parseText(labelString, screen)) * Scale;
        }

        //This runs through the text and splits it into multiple lines according to the width of the object and word wrapping
        private string parseText(string text, GameScreen screen)
        {
            // Each word is appended with a trailing space. If adding the next word would make the
            // current line measure longer than lineWidth, the line is closed with a newline and
            // the word starts the next one, so a word wider than lineWidth still ends up on a line
            // of its own.
            string line = string.Empty;
            string returnString = string.Empty;
            string[] wordArray = text.Split(' ');
            
            foreach (string word in wordArray)
            {
                if (screen.ScreenManager.SmallFont.MeasureString(line + word).Length() > lineWidth)
                {
                    returnString = returnString + line + '\n';
                    line = string.Empty;
                }
                
                line = line + word + ' ';
            }

            return returnString + line;
        }
    }
}
