/*
 * PowerOrbAttributes stores base modifiers and scales each by the integer value of Level whenever
 * it is read, so changing Level changes every scaled stat at once. GetDescription builds a
 * one-sentence summary from Type, reading the scaled value that matches that type. Because this is
 * a struct, it is copied on assignment, so changing Level on a copy leaves the original unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedContent
{
    public struct PowerOrbAttributes
    {
        public PowerOrbLevels Level { get; set; }
        public PowerOrbTypes Type { get; set; }
        public Color Color { get; set; }
        
        /// <summary>
        /// Setters store the raw base value, and getters return base times (int)Level. A Level that
        /// casts to 0 makes the stat read 0, and one that casts to 2 doubles it, so a base of 0.1
        /// reads as 0.2.
        /// </summary>
        private float damage;
        public float Damage
        {
            get { return damage * (int)Level; }
            set { damage = value; }
        }
        private float maxArmor;
        public float MaxArmor
        {
            get { return maxArmor * (int)Level; }
            set { maxArmor = value; }
        }
        private float maxShield;
        public float MaxShield
        {
            get { return maxShield * (int)Level; }
            set { maxShield = value; }
        }
        private float maxEnergy;
        public float MaxEnergy
        {
            get { return maxEnergy * (int)Level; }
            set { maxEnergy = value; }
        }
        private float energyRechargeRate;
        public float EnergyRechargeRate
        {
            get { return energyRechargeRate * (int)Level; }
            set { energyRechargeRate = value; }
        }
        private float shieldRechargeRate;
        public float ShieldRechargeRate
        {
            get { return shieldRechargeRate*(int)Level; }
            set { shieldRechargeRate = value; }
        }
        private float range;
        public float Range
        {
            get { return range * (int)Level; }
            set { range = value; }
        }
        private float thrust;
        public float Thrust
        {
            get { return thrust * (int)Level; }
            set { thrust = value; }
        }
        private float rotationSpeed;
        public float RotationSpeed
        {
            get { return rotationSpeed*(int)Level; }
            set { rotationSpeed = value; }
        }
        public PowerOrbAbility Ability { get; set; }

        public string GetDescription(bool capitalize)
        {
            string desc = "Increases ";
            if (!capitalize)
                desc = "increases ";
            switch (Type)
            {
                case PowerOrbTypes.Ruby:
                    // The small nudge stops a product that float rounding leaves just under a
                    // whole number from truncating one percent low. With a base of 0.1, Level cast
                    // to 2 and capitalize true, this prints "Increases Damage by 20%.".
                    desc += "Damage by " + (int)(this.Damage*100+.0001f) + "%.";
                    break;
                case PowerOrbTypes.Pearl:
                    desc += "max AP, SP, EP by " + (int)(this.MaxArmor * 100) + "%.";
                    break;
                case PowerOrbTypes.Topaz:
                    desc += "thrust/rotation by " + (int)(this.Thrust * 100) + "%.";
                    break;
                case PowerOrbTypes.Sapphire:
                    desc += "shield recharge by " + (int)(this.ShieldRechargeRate*100) + "%.";
                    break;
                case PowerOrbTypes.Emerald:
                    desc += "energy recharge by " + (int)(this.EnergyRechargeRate * 100) + "%.";
                    break;
            }
            return desc;
        }
    }
}
