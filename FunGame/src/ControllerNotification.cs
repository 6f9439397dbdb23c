/*
 * Holds one on-screen control hint with its text, color, control type and id. Initialize resets it
 * for reuse, Update adds elapsed time, and Draw fades the text and an optional button image as
 * that time nears the given duration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedContent;

namespace FunGame
{
    public class ControllerNotification
    {
        Color color;
        public string Text = "";
        public ControllerInfoType controlType;
        public int TimeSinceCreation;
        public int ID;
        public double TimeStamp;

        public byte Alpha
        {
            get { return color.A; }
            set { color.A = value; }
        }

        public ControllerNotification()
        {

        }
        public void Initialize(string Text, ControllerInfoType controlType, Color color, int id)
        {
            this.Text = Text;
            this.controlType = controlType;
            this.color = color;
            ID = id;
            TimeSinceCreation = 0;
        }
        public void Update(int elapsedTime)
        {
            TimeSinceCreation += elapsedTime;
        }
        public void Draw(Vector2 position, SpriteBatch spriteBatch, SpriteFont font, Texture2D buttonImage, int notificationDuration, bool specialPos)
        {
            // Alpha falls linearly with age: at TimeSinceCreation 250 and notificationDuration
            // 1000, percent is 0.25 and alpha is (int)(0.75 * 255) = 191.
            float percent = ((float)TimeSinceCreation / (float)notificationDuration);
            int alph = (int)((1 - percent) * 255);
            color.A = (byte)alph;
            spriteBatch.DrawString(font, Text, position, color);
            if(specialPos)
            {
                // The button image goes after the measured width of a fixed prefix and half a line
                // down, so the text is expected to leave blank space there.
                position.X += font.MeasureString("Gunner: use    ").X;   //to get where to draw the "X"
                position.Y += font.MeasureString("Gunner: use    ").Y / 2;
            }
            else
            {
                position.X += font.MeasureString("Press    ").X;   //to get where to draw the "X"
                position.Y += font.MeasureString("Press    ").Y / 2;
            }
            if (buttonImage != null)
            {
                // The origin is the image centre, so the image is drawn centred on the offset
                // position at 0.4 scale, using the text's alpha.
                Vector2 organ = new Vector2(buttonImage.Width / 2, buttonImage.Height / 2);
                spriteBatch.Draw(buttonImage, position, null, new Color(255, 255, 255, (int)color.A), 0, organ, .4f, SpriteEffects.None, 1f);
            }
        }
    }
}
