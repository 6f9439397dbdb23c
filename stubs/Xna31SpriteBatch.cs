// Stands in for XNA 3.1's SpriteBatch.Begin(): in 3.1 it blends non-premultiplied alpha (tints such as
// new Color(255, 255, 255, alpha) fade), while MonoGame's Begin() blends premultiplied alpha. The game's
// own namespace sees this SpriteBatch before Microsoft.Xna.Framework.Graphics.SpriteBatch.
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    public class SpriteBatch : Microsoft.Xna.Framework.Graphics.SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) : base(graphicsDevice) { }

        public new void Begin()
        {
            Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        }
    }
}
