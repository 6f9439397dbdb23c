/*
 * Pairs a face texture with a line of text; both are set once in the constructor and can only be
 * read afterwards.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    public class Communication
    {
        private Texture2D face;
        public Texture2D Face { get { return face; } }
        private string text;
        public string Text { get { return text; } }

        public Communication(Texture2D face, string text)
        {
            this.face = face;
            this.text = text;
        }
    }
}
