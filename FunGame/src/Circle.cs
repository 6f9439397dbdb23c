/*
 * A sprite entity that ages by each frame's elapsed milliseconds, flags itself for removal after
 * fifteen seconds, and is drawn only near the camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    public class Circle : Entity
    {
        private int lifeTime; // time the circle has existed so far, in milliseconds.

        public Circle()
        {
            color = Color.White;
            LoadContent("Circle");
            layerDepth = 1f;

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime); //allows x and y volcity to be changed

            lifeTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // The comparison is strictly greater, so removal comes on the first update after 15000
            // ms have accumulated.
            if (lifeTime > 15000)
            {
                removalFlag = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 camPos)
        {
            // Comparing squared distance avoids a square root; 20000000 corresponds to roughly
            // 4472 units from the camera.
            if (this.sprite != null && (Vector2.DistanceSquared(K.position, camPos) < 20000000))
            {
                spriteBatch.Draw(sprite, K.position - camPos, null, color, K.orientation, origin, scale, SpriteEffects.None, layerDepth);
            }
        }

    }
}
