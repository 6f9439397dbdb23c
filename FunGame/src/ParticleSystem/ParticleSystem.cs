// The systems the Scene owns are in ParticleSystems.cs, each built with (Game, ContentManager).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SharedContent;

namespace FunGame.ParticleSystem
{
    /// <summary>
    /// A pool of particles that live for settings.Duration, drawn with a SpriteBatch at the points
    /// the camera matrices project them to.
    /// </summary>
    public abstract class ParticleSystem
    {
        /// <summary>
        /// Holds the defaults that Set does not override, such as the source blend and the vertical
        /// velocity range.
        /// </summary>
        ParticleSettings settings = new ParticleSettings();
        string textureName;
        Color minColor, maxColor;
        float startSize, endSize;

        Game game;
        ContentManager content;
        Texture2D texture;
        SpriteBatch spriteBatch;
        BlendState blendState;
        /// <summary>
        /// Stays identity until SetCamera is called, so particles drawn before that use no camera
        /// transform.
        /// </summary>
        Matrix view = Matrix.Identity, projection = Matrix.Identity;

        // Oldest first, so the expired ones are always at the front.
        ParticleVertex[] particles;
        /// <summary>
        /// The number of live particles. Array slots from count onward are unused.
        /// </summary>
        int count;
        /// <summary>
        /// Seconds summed over every Update call. New particles are stamped with it, so birth times
        /// rise along the array.
        /// </summary>
        float currentTime;
        /// <summary>
        /// Shared by every system, so particles from all systems draw from one random sequence.
        /// </summary>
        static Random random = new Random();

        protected ParticleSystem(Game game, ContentManager content)
        {
            this.game = game;
            this.content = content;
        }

        /// <summary>
        /// Speeds are in world units per second and sizes in world units; additive systems glow.
        /// </summary>
        protected void Set(string texture, int maxParticles, double seconds, float minSpeed, float maxSpeed,
            Color minColor, Color maxColor, float startSize, float endSize, bool additive)
        {
            textureName = texture;
            settings.MaxParticles = maxParticles;
            settings.Duration = TimeSpan.FromSeconds(seconds);
            settings.MinHorizontalVelocity = minSpeed;
            settings.MaxHorizontalVelocity = maxSpeed;
            // Without the additive flag, the destination blend stays at the settings default.
            if (additive)
                settings.DestinationBlend = Blend.One;
            this.minColor = minColor;
            this.maxColor = maxColor;
            this.startSize = startSize;
            this.endSize = endSize;
            // The capacity is fixed here, so Set must run before any particle is added.
            particles = new ParticleVertex[maxParticles];
        }

        public void LoadContent()
        {
            texture = content.Load<Texture2D>(textureName);
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            blendState = new BlendState();
            // The blend state is built from settings, so Set has to run before LoadContent.
            blendState.ColorSourceBlend = blendState.AlphaSourceBlend = settings.SourceBlend;
            blendState.ColorDestinationBlend = blendState.AlphaDestinationBlend = settings.DestinationBlend;
        }

        public void UnloadContent()
        {
            if (spriteBatch != null)
                spriteBatch.Dispose();
            // Drops every live particle along with the sprite batch.
            count = 0;
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        public void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            float duration = (float)settings.Duration.TotalSeconds;
            int expired = 0;
            // Birth times rise along the array, so the expired particles form a prefix. Counting
            // stops at the first live one.
            while (expired < count && currentTime - particles[expired].Time >= duration)
                expired++;
            // Shifts the live particles to the front, keeping them in order.
            Array.Copy(particles, expired, particles, 0, count - expired);
            count -= expired;
        }

        public void Draw(GameTime gameTime)
        {
            if (count == 0)
                return;
            Matrix viewProjection = view * projection;
            Viewport viewport = game.GraphicsDevice.Viewport;
            Vector2 origin = new Vector2(texture.Width, texture.Height) / 2;
            float duration = (float)settings.Duration.TotalSeconds;
            spriteBatch.Begin(SpriteSortMode.Deferred, blendState);
            for (int i = 0; i < count; i++)
            {
                ParticleVertex p = particles[i];
                float age = currentTime - p.Time;
                float normalizedAge = age / duration;
                // Each particle moves in a straight line at its emitted velocity from its birth
                // point.
                Vector4 clip = Vector4.Transform(p.Position + p.Velocity * age, viewProjection);
                // Particles with a non-positive W are behind the camera and are skipped.
                if (clip.W <= 0)
                    continue;
                // Maps clip space to pixels with y flipped. A point at clip (0, 0) lands at (640,
                // 360) on a 1280x720 viewport.
                Vector2 screen = new Vector2((clip.X / clip.W + 1) * viewport.Width, (1 - clip.Y / clip.W) * viewport.Height) / 2;
                // The size goes from startSize to endSize over the particle's life, times a random
                // factor from 0.5 to just under 1.5. Multiplying by M22 / W and half the viewport
                // height converts world units to pixels.
                float size = MathHelper.Lerp(startSize, endSize, normalizedAge) * (0.5f + p.Random.B / 255f) *
                    projection.M22 / clip.W * viewport.Height / 2;
                // Fades in quickly and out slowly, as the XNA particle sample does.
                float fade = normalizedAge * (1 - normalizedAge) * (1 - normalizedAge) * 6.7f;
                // Each particle gets a fixed random blend between the two colours. Multiplying by
                // fade scales every channel, alpha included.
                Color color = Color.Lerp(p.MinColor, p.MaxColor, p.Random.A / 255f) * fade;
                // The scale makes the drawn width equal size in pixels, and the R byte gives each
                // particle a fixed rotation.
                spriteBatch.Draw(texture, screen, null, color, p.Random.R / 255f * MathHelper.TwoPi, origin,
                    size / texture.Width, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }

        public void AddParticles(Vector3 position, Vector3 velocity, int count)
        {
            for (int i = 0; i < count; i++)
                AddParticle(position, velocity);
        }

        /// <summary>
        /// A full system drops the new particle.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            // A full pool ignores the new particle and does not replace the oldest.
            if (count == particles.Length)
                return;
            float speed = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble());
            float angle = (float)random.NextDouble() * MathHelper.TwoPi;
            // The emitter velocity, scaled by the sensitivity setting, is combined with a random
            // push in the X/Y plane at a speed between the minimum and maximum horizontal
            // velocity.
            velocity = velocity * settings.EmitterVelocitySensitivity + new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0) * speed;
            velocity.Z += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble());
            particles[count].Position = position;
            particles[count].Velocity = velocity;
            // Holds four random bytes from 0 to 254, used in Draw for rotation (R), size (B) and
            // colour mix (A).
            particles[count].Random = new Color((byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255));
            // Stamping the current time keeps the array ordered by age, which Update relies on.
            particles[count].Time = currentTime;
            particles[count].MinColor = minColor;
            particles[count].MaxColor = maxColor;
            count++;
        }
    }
}
