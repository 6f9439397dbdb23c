/*
 * Turns one power orb entry from XNA content data into a PowerOrbAttributes object. ContentReader
 * reads values one after another from the stream, so these reads must follow the exact order in
 * which the values were stored. That order is two enums stored as 32-bit integers, a color, then
 * nine floats. Any change to that order shifts every later value.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedContent
{
    public class PowerOrbReader : ContentTypeReader<PowerOrbAttributes>
    {
        /// <summary>
        /// A new object is always built, and existingInstance is ignored.
        /// </summary>
        protected override PowerOrbAttributes Read(Microsoft.Xna.Framework.Content.ContentReader input, PowerOrbAttributes existingInstance)
        {
            // The cast does not check the range, so an unlisted number gives an unnamed
            // PowerOrbLevels value instead of an error.
            var level = (PowerOrbLevels)input.ReadInt32();
            var type = (PowerOrbTypes)input.ReadInt32();
            var color = input.ReadColor();
            var damage = input.ReadSingle();
            var maxArmor = input.ReadSingle();
            var maxShield = input.ReadSingle();
            var maxEnergy = input.ReadSingle();
            var energyRechargeRate = input.ReadSingle();
            var shieldRechargeRate = input.ReadSingle();
            var range = input.ReadSingle();
            var thrust = input.ReadSingle();
            var rotSpeed = input.ReadSingle();
            return new PowerOrbAttributes{ Level = level, Type = type, Color = color, Damage = damage, MaxArmor = maxArmor, MaxShield = maxShield,
                MaxEnergy = maxEnergy, EnergyRechargeRate = energyRechargeRate, ShieldRechargeRate = shieldRechargeRate, Range = range, Thrust = thrust, RotationSpeed = rotSpeed };
        }
    }
}
