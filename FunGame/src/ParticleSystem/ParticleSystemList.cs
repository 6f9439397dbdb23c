using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame.ParticleSystem
{
    /// <summary>
    /// A list of particle systems that forwards load, update, draw and camera calls to every
    /// member.
    /// </summary>
    public class ParticleSystemList : List<ParticleSystem>
    {
        /**
         * Load the content of each particle system
         */
        public void LoadContent()
        {
            foreach (var item in this)
            {
                item.LoadContent();
            }
        }

        /**
         * Free the content of the particle systems
         */
        public void UnloadContent()
        {
            // Each pass unloads one item, which stays in place, so the whole list is emptied
            // only by the Clear that follows.
            for (int i = 0; i < this.Count; i++)
            {
                this[i].UnloadContent();
            }
            this.Clear();
        }

        /**
         * Draws each particle system
         */
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (var item in this)
            {
                // Every system gets its own Begin/End pair in alpha blending, so the effects are
                // drawn in list order and never batched together.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                item.Draw(gameTime);
                spriteBatch.End();
            }
        }

        /**
         * Update positions 
         */
        public void Update(GameTime gameTime, Matrix view, Matrix projection)
        {
            foreach (var item in this)
            {
                item.Update(gameTime);
                // The camera is set after updating, so the matrices take effect for the next draw.
                item.SetCamera(view, projection);
            }
        }
        public void UpdateView(Matrix view, Matrix projection)
        {
            foreach (var item in this)
            {
                item.SetCamera(view, projection);
            }
        }
    }
}
