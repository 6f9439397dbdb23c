/*
 * Builds a WeaponAttributes object from one weapon entry in XNA content data. Each field is first
 * read into a local in stream order and then copied into the object. Strings, enum values stored
 * as 32-bit integers, an integer reload time, floats and a Vector2 are interleaved. The sequence
 * must match the stored layout exactly, or every later field is misread.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedContent
{
    public class WeaponReader : ContentTypeReader<WeaponAttributes>
    {
        /// <summary>
        /// existingInstance is not used; each call returns a fresh object.
        /// </summary>
        protected override WeaponAttributes Read(Microsoft.Xna.Framework.Content.ContentReader input, WeaponAttributes existingInstance)
        {
            var name = input.ReadString();
            var fileName = input.ReadString();
            // The casts do not check the range, so an unlisted number becomes an unnamed enum
            // value instead of failing.
            var type = (WeaponType) input.ReadInt32();
            var projectileFileName = input.ReadString();
            var projectileType = (ProjectileType) input.ReadInt32();
            var damageType = (DamageType) input.ReadInt32();
            // Reload time is the only int after the enums; the values that follow up to the offset
            // are floats.
            var reloadTime = input.ReadInt32();
            var range = input.ReadSingle();
            var seekerRange = input.ReadSingle();
            var targetRange = input.ReadSingle();
            var projectileSpeed = input.ReadSingle();
            var projectileAccel = input.ReadSingle();
            var angularRandomness = input.ReadSingle();
            var energyUse = input.ReadSingle();
            var damageMult = input.ReadSingle();
            // ReadVector2 consumes two floats, X then Y, before value and description are read.
            var positionalOffset = input.ReadVector2();
            var value = input.ReadSingle();
            var description = input.ReadString();
            // Since all reads are already done, the order of these assignments does not affect the
            // stream.
            return new WeaponAttributes
            {
                Name = name,
                FileName = fileName,
                WeaponType = type,
                ProjectileFileName = projectileFileName,
                ProjectileType = projectileType,
                DamageType = damageType,
                ReloadTime = reloadTime,
                Range = range,
                SeekerRange = seekerRange,
                TargetRange = targetRange,
                ProjectileSpeed = projectileSpeed,
                ProjectileAccel = projectileAccel,
                AngularRandomness = angularRandomness,
                EnergyUse = energyUse,
                DamageMultiplier = damageMult,
                PositionalOffset = positionalOffset,
                Value = value,
                Description = description
            };
        }
    }
}
