/*
 * ParticleSettings bundles an effect, a technique name, velocity ranges, a particle limit, a
 * duration and blend modes, and ParticleSettingsReader fills one from compiled content.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedContent
{
    public class ParticleSettings
    {
        public Effect ParticleEffect;

        public string TechniqueName;

        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;

        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        /// <summary>
        /// These initializers apply only to instances built in code; the reader assigns every
        /// field, so loaded settings take all of their values from content.
        /// </summary>
        public int MaxParticles = 100;
        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        public float EmitterVelocitySensitivity = 1;

        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }

    class ParticleSettingsReader : ContentTypeReader<ParticleSettings>
    {
        protected override ParticleSettings Read(ContentReader input, ParticleSettings existingInstance)
        {
            ParticleSettings settings = new ParticleSettings();

            // Reads must follow the written order exactly, which differs from the declaration
            // order: effect, technique, max particles, duration, sensitivity, the horizontal then
            // vertical bounds, then the source and destination blends.
            settings.ParticleEffect = input.ReadObject<Effect>();
            settings.TechniqueName = input.ReadString();
            settings.MaxParticles = input.ReadInt32();
            settings.Duration = input.ReadObject<TimeSpan>();
            settings.EmitterVelocitySensitivity = input.ReadSingle();
            settings.MinHorizontalVelocity = input.ReadSingle();
            settings.MaxHorizontalVelocity = input.ReadSingle();
            settings.MinVerticalVelocity = input.ReadSingle();
            settings.MaxVerticalVelocity = input.ReadSingle();
            settings.SourceBlend = input.ReadObject<Blend>();
            settings.DestinationBlend = input.ReadObject<Blend>();

            return settings;
        }
    }
}
