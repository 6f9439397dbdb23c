/*
 * Emits particles into a ParticleSystem at a fixed rate along the path an object moved since the
 * previous Update. Each call spreads emission times evenly over the elapsed time, places each
 * particle by interpolating between the previous and new positions, and carries unspent time over
 * to the next call. Particles too far from the camera are not added, though their time is still
 * used up.
 */
using Microsoft.Xna.Framework;

namespace FunGame.ParticleSystem
{
    public class ParticleEmitter
    {
        ParticleSystem particleSystem = null;
        float timeBetweenParticles;
        Vector3 previousPosition;
        /// <summary>
        /// Seconds left over from the last Update that were not enough for another particle.
        /// </summary>
        float timeLeftOver;
        

        /// <summary>
        /// Initializes the particle emitter.
        /// </summary>
        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.previousPosition = initialPosition;
        }

        public void SetParticleSystem(ParticleSystem ps)
        {
            particleSystem = ps;
        }

        /// <summary>
        /// Leaves the particle system null and the interval zero, so Initialize must be called
        /// before Update.
        /// </summary>
        public ParticleEmitter()
        {
        }

        public void Initialize(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.previousPosition = initialPosition;
        }

        /// <summary>
        /// Moves the start point without emitting, so the next Update interpolates from here rather
        /// than from the old position.
        /// </summary>
        public void Reset(Vector3 position)
        {
            this.previousPosition = position;
        }

        /// <summary>
        /// Updates the emitter, creating particles as needed.
        /// </summary>
        public void Update(int _elapsedTime, Vector3 newPosition)
        {
            // Elapsed time arrives as whole milliseconds; zero or negative values emit nothing but
            // still move previousPosition.
            float dt = (float)_elapsedTime / 1000;
            if (dt > 0)
            {
                // At 200 per second the interval is 0.005 s; with 0.002 s left over and 16 ms
                // elapsed, particles fall at 0.003, 0.008 and 0.013 s, giving p = 0.1875, 0.5 and
                // 0.8125, and 0.003 s carries over.
                float timeToSpend = timeLeftOver + dt;
                float timeAlreadyUpdated = -timeLeftOver;
                while (timeToSpend > timeBetweenParticles)
                {
                    timeAlreadyUpdated += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;
                    float p = timeAlreadyUpdated / dt;
                    Vector3 finterpolatedpos = Vector3.Lerp(previousPosition, newPosition, p);

                    // Only emit particles that are near the camera
                    float maxdistance = 700 / Scene.camera.zoom;
                    if (Vector2.DistanceSquared(Scene.camera.K.position, new Vector2(finterpolatedpos.X, finterpolatedpos.Y)) < maxdistance * maxdistance)
                    {
                        particleSystem.AddParticle(finterpolatedpos, Vector3.Zero);
                    }
                }
                timeLeftOver = timeToSpend;
            }
            previousPosition = newPosition;
        }
    }


}
