/*
 * Draws a fixed-size textured rectangle for a screen menu, switching between a normal and a
 * selected texture, and reports its size for layout. size is protected so subclasses such as the
 * orb slot draw within the same bounds.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace FunGame
{
    public class TabMenuPicture: ScreenMenuItem
    {
        protected Vector2 size;

        Texture2D texture;
        Texture2D textureSelected;

        public TabMenuPicture(Vector2 size, int index, GameScreen screen)
            : base(index, screen)
        {
            this.size = size;
        }

        public Vector2 Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        public Texture2D Texture
        {
            get
            {
                return texture;
            }
            set
            {
                texture = value;
            }
        }

        public Texture2D TextureSelected
        {
            get
            {
                return textureSelected;
            }
            set
            {
                textureSelected = value;
            }
        }

        /// <summary>
        /// Exposes the tint field from ScreenMenuItem, which both draw methods pass to SpriteBatch.
        /// </summary>
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public bool Selected { get; set; }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager sm = screen.ScreenManager;
            Rectangle drawRect = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);

            // Only the texture for the current Selected state is drawn; if that texture is
            // missing, nothing is drawn.
            if (!Selected)
            {
                if (texture != null)
                    sm.SpriteBatch.Draw(texture, drawRect, color);
            }
            
            if (Selected)
            {
                if (textureSelected != null)
                    sm.SpriteBatch.Draw(textureSelected, drawRect, color);
            }
        }

        public void DrawCentered(GameTime gameTime)
        {
            base.Draw(gameTime);
            ScreenManager sm = screen.ScreenManager;
            Rectangle drawRect = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);
            // Treats position as the rectangle's center, with halves truncated to whole pixels:
            // size 40x20 at (200,100) gives the rectangle (180,90,40,20).
            drawRect = new Rectangle((int)position.X - (int)(size.X / 2), (int)position.Y - (int)(size.Y / 2), (int)size.X, (int)size.Y);
            
            if (texture != null)
                sm.SpriteBatch.Draw(texture, drawRect, color);
        }

        public virtual int GetHeight(GameScreen screen)
        {
            return (int)size.Y;
        }

        /// <summary>
        /// The width is truncated to whole pixels before being returned as a float.
        /// </summary>
        public virtual float GetWidth(GameScreen screen)
        {
            return (int)size.X;
        }
    }
}
