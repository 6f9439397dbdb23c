/*
 * Base class for items placed in a menu screen. It stores a tab index, a position, a color and the
 * owning screen. Its load, update, draw and glow methods do nothing here, so subclasses override
 * only the ones they need. IsBuyList can only be set by subclasses through the protected field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FunGame
{
    public abstract class ScreenMenuItem
    {
        protected Vector2 position;
        /// <summary>
        /// AbaddonMenu sets this to true in its constructor; nothing shown here sets it anywhere
        /// else.
        /// </summary>
        protected bool isBuyList;
        protected GameScreen screen;
        /// <summary>
        /// Defaults to white until set through the Color property.
        /// </summary>
        protected Color color = Color.White;

        #region Properties

        public ScreenMenuItem(int index, GameScreen screen)
        {
            TabIndex = index;
            this.screen = screen;
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public int TabIndex { get; set; }

        public bool IsBuyList
        {
            get { return isBuyList; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        #endregion

        #region Methods

        public virtual void LoadContent()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        public virtual void DrawGlow(GameTime gameTime)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        #endregion
    }
}
