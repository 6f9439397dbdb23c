using System;
using Microsoft.Xna.Framework;

namespace FunGame.ParticleSystem
{
    
    /// <summary>
    /// A debris piece that moves in a straight line at a random velocity for 0.4 seconds, leaving
    /// fire and smoke trails.
    /// </summary>
    class DebrisTrail
    {
        /// <summary>
        /// Constructs a new projectile trail controller.
        /// </summary>
        public DebrisTrail()
        {
        }


        /// <summary>
        /// Initializes a new projectile trail.
        /// </summary>
        public void Initialize(ParticleSystem smokeParticles, ParticleSystem fireParticles,
                               Vector2 position, float _velocityRange)
        {
            this.smokeParticles = smokeParticles;
            this.fireParticles = fireParticles;

            age = 0;
            velocity = Vector3.Zero;
            velocityRange = _velocityRange;
            this.position = new Vector3(position,0);


            // Each component is uniform in [-velocityRange/2, velocityRange/2).
            velocity.X = (float)(random.NextDouble() - 0.5) * velocityRange;
            velocity.Y = (float)(random.NextDouble() - 0.5) * velocityRange;


            // Both emitters start at the spawn point, so the first Update interpolates from there.
            smokeTrailEmitter.Initialize(smokeParticles, trailParticlesPerSecond,this.position);
            fireTrailEmitter.Initialize(fireParticles, trailParticlesPerSecond, this.position);
            
        }
                        /// <summary>
        /// Updates the projectile.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Simple projectile physics.
            position += velocity * dt;
            age += dt;

            // Update the particle emitter, which will create our particle trail.
            fireTrailEmitter.Update(gameTime.ElapsedGameTime.Milliseconds, position);
            smokeTrailEmitter.Update(gameTime.ElapsedGameTime.Milliseconds, position);
            

            // Returns false once age passes the lifespan; that frame has still moved and emitted.
            // The caller decides what to do with a finished trail.
            if (age > projectileLifespan)
            {
                // we done with the projectile
                return false;
            }
            else
            {
                return true;
            }
        }


        #region Fields

        // Random number generator for the fire effect.
        static Random random = new Random();

        // The smoke trail where particles are created from
        ParticleEmitter smokeTrailEmitter = new ParticleEmitter();
        ParticleEmitter fireTrailEmitter = new ParticleEmitter();

        /// <summary>
        /// Per emitter, so over 0.4 s this gives about 80 fire and 80 smoke particles before
        /// distance culling.
        /// </summary>
        const float trailParticlesPerSecond = 200;

        // Constants for controlling horizontal movement.
        const float gravity = 15;
        float velocityRange;

        // Particle system we create particles for.
        ParticleSystem smokeParticles;
        ParticleSystem fireParticles;

        // Current projectile state.
        Vector3 position;
        Vector3 velocity;
        float age;

        const float projectileLifespan = 0.4f;

        #endregion
    }
}
