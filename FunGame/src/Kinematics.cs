/*
 * Advances a body's position, orientation and velocity by their rates scaled to elapsed time; the
 * steering overload also stores new acceleration and rotation for later calls.
 */
using Microsoft.Xna.Framework;

namespace FunGame
{
    public struct Kinematics
    {
        public Vector2 position;
        public float orientation;
        public Vector2 velocity;
        public float rotation;
        public Vector2 acceleration;

        public void Update(GameTime gameTime)
        {
            // Scale is elapsed milliseconds over one 60 Hz frame (16.67 ms gives 1, 33.3 ms gives
            // 2); position moves by the velocity from before this update.
            position
                += velocity * (((float)gameTime.ElapsedGameTime.TotalMilliseconds) / 16.666666f);
            orientation
                += rotation * (((float)gameTime.ElapsedGameTime.TotalMilliseconds) / 16.666666f);
            velocity
                += acceleration * (((float)gameTime.ElapsedGameTime.TotalMilliseconds) / 16.666666f);
        }
        public void Update(StaticSteering s, GameTime gameTime)
        {
            position 
                += velocity * (((float)gameTime.ElapsedGameTime.TotalMilliseconds) / 16.666666f);
            orientation 
                += rotation * (((float)gameTime.ElapsedGameTime.TotalMilliseconds) / 16.666666f);
            velocity 
                += acceleration * (((float)gameTime.ElapsedGameTime.TotalMilliseconds) / 16.666666f);

            // Stored only after integrating, so this steering first moves the body on the next
            // Update.
            acceleration = s.linear;
            rotation = s.angular;
        }

    }
}
