/*
 * ShipAttributes holds a ship's stats and hardpoint geometry, and ShipReader rebuilds it from
 * compiled content in this order: strings, floats, five counts, Vector2 lists sized by those
 * counts, then size type, value, speed and description. The two specification methods turn a ship
 * into display rows by appending to five caller-owned lists. GetShipSpecifications compares each
 * stat with another ship's value, while GetShipSpecificationsForOrb scales the stats by summed
 * power orb modifiers. Neither method clears the lists, so new rows land after any existing
 * entries. Int and float values go to separate lists, so names, diffs and units share row
 * positions, but each value list holds only its own kind.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace SharedContent
{
    public struct ShipAttributes
    {
        public static List<int> test;
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        private string turretName;
        public string TurretName
        {
            get { return turretName; }
            set { turretName = value; }
        }
        private string gunName;
        public string GunName
        {
            get { return gunName; }
            set { gunName = value; }
        }
        private float scale;
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        private float collisionRadius;
        public float CollisionRadius
        {
            get { return collisionRadius; }
            set { collisionRadius = value; }
        }
        private float rotationalSpeed;
        public float RotationalSpeed
        {
            get { return rotationalSpeed; }
            set { rotationalSpeed = value; }
        }
        private float weight;
        public float Weight
        {
            get { return weight; }
            set { weight = value; }
        }
        private float thrust;
        public float Thrust
        {
            get { return thrust; }
            set { thrust = value; }
        }
        private float maxArmor;
        public float MaxArmor
        {
            get { return maxArmor; }
            set { maxArmor = value; }
        }
        private float maxShields;
        public float MaxShields
        {
            get { return maxShields; }
            set { maxShields = value; }
        }
        private float maxEnergy;
        public float MaxEnergy
        {
            get { return maxEnergy; }
            set { maxEnergy = value; }
        }
        /// <summary>
        /// shieldRechargeRate backs ShieldRechargeRate below. EnergyRechargeRate, declared between
        /// them, reads energyRechargeRate, which is declared further down, so each property still
        /// pairs with its own field.
        /// </summary>
        private float shieldRechargeRate;
        public float EnergyRechargeRate
        {
            get { return energyRechargeRate; }
            set { energyRechargeRate = value; }
        }
        public float ShieldRechargeRate
        {
            get { return shieldRechargeRate; }
            set { shieldRechargeRate = value; }
        }
        private float energyRechargeRate;
        private int numGuns;
        public int NumGuns
        {
            get { return numGuns; }
            set { numGuns = value; }
        }
        private int numTurrets;
        public int NumTurrets
        {
            get { return numTurrets; }
            set { numTurrets = value; }
        }
        private int numEngines;
        public int NumEngines
        {
            get { return numEngines; }
            set { numEngines = value; }
        }
        private int numCollisionRects;
        public int NumCollisionRects
        {
            get { return numCollisionRects; }
            set { numCollisionRects = value; }
        }
        private int numPowerOrbSlots;
        public int NumPowerOrbSlots
        {
            get { return numPowerOrbSlots; }
            set { numPowerOrbSlots = value; }
        }
        /// <summary>
        /// When loaded by ShipReader, each offset list holds one Vector2 per matching count, so
        /// NumGuns 3 gives three gun offsets. CollisionRectOffsets and CollisionRectDimensions both
        /// get NumCollisionRects entries.
        /// </summary>
        private List<Vector2> gunOffsets;
        public List<Vector2> GunOffsets
        {
            get { return gunOffsets; }
            set { gunOffsets = value; }
        }
        private List<Vector2> turretOffsets;
        public List<Vector2> TurretOffsets
        {
            get { return turretOffsets; }
            set { turretOffsets = value; }
        }
        private List<Vector2> engineOffsets;
        public List<Vector2> EngineOffsets
        {
            get { return engineOffsets; }
            set { engineOffsets = value; }
        }
        private List<Vector2> collisionRectOffsets;
        public List<Vector2> CollisionRectOffsets
        {
            get { return collisionRectOffsets; }
            set { collisionRectOffsets = value; }
        }
        private List<Vector2> collisionRectDimensions;
        public List<Vector2> CollisionRectDimensions
        {
            get { return collisionRectDimensions; }
            set { collisionRectDimensions = value; }
        }
        private ShipSizeType sizeType;
        public ShipSizeType SizeType
        {
            get { return sizeType; }
            set { sizeType = value; }
        }
        private float shipValue;
        public float ShipValue
        {
            get { return shipValue; }
            set { shipValue = value; }
        }
        private float speed;

        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Appends eight rows: seven take an int value, and the last, rotation speed, takes a float
        /// value. So intSpecValues grows by seven, floatSpecValues by one, and names, diffs and
        /// units by eight. Each diff is the percent change from playerData, truncated toward zero:
        /// armor of 150 against 100 gives 50, and 75 against 100 gives -25. playerData arrives as a
        /// copy, and its private fields can be read here because it is the same type.
        /// </summary>
        public void GetShipSpecifications(List<string> specNames, List<float> floatSpecValues, List<int> intSpecValues,
                                          List<int> specDiffs, List<string> specUnits, ShipAttributes playerData)
        {
            string name = "# Fixed Gun Hardpoints: ";
            int intValue = numGuns;
            // The count stats guard a zero baseline. If playerData has none, the diff is 100 when
            // this ship has any and 0 when it also has none. Otherwise, 3 guns against 2 gives
            // (3-2)/2*100 = 50.
            int specDiff = playerData.numGuns == 0 ?
                (numGuns != 0 ? 100 : 0) :
                (int)(((float)numGuns - (float)playerData.NumGuns) / playerData.NumGuns * 100);
            // The same units string, a single space, serves all three count rows until the armor
            // row replaces it.
            string units = " ";

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "# Turret Hardpoints: ";
            intValue = numTurrets;
            specDiff = playerData.numTurrets == 0 ?
                (numTurrets != 0 ? 100 : 0) :
                (int)(((float)numTurrets - (float)playerData.NumTurrets) / playerData.NumTurrets * 100);

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "# Power Orb Slots: ";
            intValue = numPowerOrbSlots;
            specDiff = playerData.NumPowerOrbSlots == 0 ?
                (numPowerOrbSlots != 0 ? 100 : 0) :
                (int)(((float)numPowerOrbSlots - (float)playerData.NumPowerOrbSlots) / playerData.NumPowerOrbSlots * 100);

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Armor: ";
            intValue = (int)maxArmor;
            // Float stats are compared directly, and the value shown is truncated to an int, so
            // 149.9 armor displays as 149.
            specDiff = (int)((maxArmor - playerData.maxArmor) / playerData.maxArmor * 100);
            units = " AP ";

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Shield: ";
            intValue = (int)maxShields;
            specDiff = (int)((maxShields - playerData.maxShields) / playerData.maxShields * 100);
            units = " SP ";

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Energy: ";
            intValue = (int)maxEnergy;
            specDiff = (int)((maxEnergy - playerData.maxEnergy) / playerData.maxEnergy * 100);
            units = " EP ";

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Speed: ";
            // Speed is shown at ten times its stored value, so 2.5 displays as 25, while the diff
            // still compares the raw speeds.
            intValue = (int)(speed * 10);
            specDiff = (int)((speed - playerData.speed) / playerData.speed * 100);
            units = " m/s ";

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Rotation Speed: ";
            // Rotation speed goes to floatSpecValues as rotationalSpeed * 60 / pi, so pi/60 shows
            // 1.0; no intSpecValues entry is added for this row.
            floatSpecValues.Add(rotationalSpeed * 60 / MathHelper.Pi);
            specDiff = (int)((rotationalSpeed - playerData.rotationalSpeed) / playerData.rotationalSpeed * 100);
            units = " Hz ";

            specNames.Add(name);
            specDiffs.Add(specDiff);
            specUnits.Add(units);
        }

        /// <summary>
        /// Appends nine rows: armor, shield, energy and speed take int values, then rotation,
        /// acceleration, damage multiplier, energy recharge and shield recharge take floats. Each
        /// row's modifier starts at 1 and adds one stat from every orb, each already scaled by that
        /// orb's Level. Each diff is that modifier expressed as a percent, not a change from
        /// another ship. With no orbs, every modifier is 1 and every diff is 100; powerOrbs must
        /// not be null, or the first foreach throws.
        /// </summary>
        public void GetShipSpecificationsForOrb(List<string> specNames, List<float> floatSpecValues, List<int> intSpecValues,
                                      List<int> specDiffs, List<string> specUnits, List<PowerOrbAttributes> powerOrbs)
        {
            string name = "Armor: ";
            float orbMod = 1;
            foreach (var orb in powerOrbs)
            {
                orbMod += orb.MaxArmor;
            }
            // Orbs whose MaxArmor reads 0.1 and 0.2 give an orbMod of 1.3, so 200 armor shows as
            // 260 with a diff of 130.
            int intValue = (int)(maxArmor * orbMod);
            int specDiff = (int) (orbMod*100);
            string units = " AP ";

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Shield: ";
            // Each row resets orbMod to 1, so one stat's orb totals never carry into the next row.
            orbMod = 1;
            foreach (var orb in powerOrbs)
            {
                orbMod += orb.MaxShield;
            }
            intValue = (int)(maxShields * orbMod);
            specDiff = specDiff = (int)(orbMod * 100);
            units = " SP ";

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Energy: ";
            orbMod = 1;
            foreach (var orb in powerOrbs)
            {
                orbMod += orb.MaxEnergy;
            }
            intValue = (int)(maxEnergy * orbMod);
            specDiff = specDiff = (int)(orbMod * 100);
            units = " EP ";

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Speed: ";
            orbMod = 1;
            foreach (var orb in powerOrbs)
            {
                orbMod += orb.Range;
            }
            // The displayed speed keeps the ten-times scale used by GetShipSpecifications, so a
            // stored 2.5 with an orbMod of 1.2 shows as 30.
            intValue = (int)(speed * 10 * orbMod);
            specDiff = (int)(orbMod * 100);
            units = " m/s ";

            specNames.Add(name);
            intSpecValues.Add(intValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Rotation Speed: ";
            orbMod = 1;
            foreach (var orb in powerOrbs)
            {
                orbMod += orb.RotationSpeed;
            }
            // Uses the same rotation conversion as GetShipSpecifications, applied after scaling by
            // the summed orb rotation modifiers.
            float floatValue = rotationalSpeed * orbMod * 60 / MathHelper.Pi;
            specDiff = specDiff = (int)(orbMod * 100);
            units = " Hz ";

            specNames.Add(name);
            floatSpecValues.Add(floatValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Acceleration: ";
            orbMod = 1;
            foreach (var orb in powerOrbs)
            {
                orbMod += orb.Thrust;
            }
            // Acceleration is the scaled thrust divided by weight, so thrust 50, orbMod 1.2 and
            // weight 20 give 3.0.
            floatValue = (thrust * orbMod)/weight;
            specDiff = (int)(orbMod * 100);
            units = " ";

            specNames.Add(name);
            floatSpecValues.Add(floatValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Damage Multiplier: ";
            orbMod = 1;
            foreach (var orb in powerOrbs)
            {
                orbMod += orb.Damage;
            }
            // The damage row reports the summed modifier itself, since the ship has no base damage
            // field; two orbs reading 0.1 each show 1.2.
            floatValue = orbMod;
            specDiff = specDiff = (int)(orbMod * 100);
            units = "";

            specNames.Add(name);
            floatSpecValues.Add(floatValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Energy Recharge: ";
            orbMod = 1;
            foreach (var orb in powerOrbs)
            {
                orbMod += orb.EnergyRechargeRate;
            }
            // The recharge rows scale the stored rate, so 4 with an orbMod of 1.5 shows as 6.
            floatValue = energyRechargeRate * orbMod;
            specDiff = (int)(orbMod * 100);
            units = " EP/s";

            specNames.Add(name);
            floatSpecValues.Add(floatValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            name = "Shield Recharge: ";
            orbMod = 1;
            foreach (var orb in powerOrbs)
            {
                orbMod += orb.ShieldRechargeRate;
            }
            floatValue = shieldRechargeRate * orbMod;
            specDiff = (int)(orbMod * 100);
            units = " EP/s";

            specNames.Add(name);
            floatSpecValues.Add(floatValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);
        }
    }

    public class ShipReader : ContentTypeReader<ShipAttributes>
    {
        protected override ShipAttributes Read(ContentReader input,
                                                 ShipAttributes
                                                     existingInstance)
        {
            //Read attribute variables from input binary
            string name = input.ReadString();
            // The read order is the binary layout: four strings, then ten floats with shield
            // recharge before energy recharge, then five Int32 counts. Moving any read shifts
            // every later field.
            string fileName = input.ReadString();
            string turretName = input.ReadString();
            string gunName = input.ReadString();
            float scale = input.ReadSingle();
            float collisionRadius = input.ReadSingle();
            float rotationalSpeed = input.ReadSingle();
            float weight = input.ReadSingle();
            float thrust = input.ReadSingle();
            float maxArmor = input.ReadSingle();
            float maxShields = input.ReadSingle();
            float maxEnergy = input.ReadSingle();
            float shieldRechargeRate = input.ReadSingle();
            float energyRechargeRate = input.ReadSingle();

            // The counts must be read before any vectors, because they set how many Vector2 values
            // each of the following loops consumes.
            int numGuns = input.ReadInt32();
            int numTurrets = input.ReadInt32();
            int numEngines = input.ReadInt32();
            int numCollisionRects = input.ReadInt32();
            int numPowerOrbSlots = input.ReadInt32();

            // The lists are created before the loops, so a count of zero, or a negative one,
            // leaves an empty list rather than null.
            List<Vector2> gunOffsets = new List<Vector2>();
            List<Vector2> turretOffsets = new List<Vector2>();
            List<Vector2> engineOffsets = new List<Vector2>();
            List<Vector2> collisionRectOffsets = new List<Vector2>();
            List<Vector2> collisionRectDimensions = new List<Vector2>();

            for (int i = 0; i < numGuns; i++)
            {
                gunOffsets.Add(input.ReadVector2());
            }

            for (int i = 0; i < numTurrets; i++)
            {
                turretOffsets.Add(input.ReadVector2());
            }

            for (int i = 0; i < numEngines; i++)
            {
                engineOffsets.Add(input.ReadVector2());
            }

            // Collision data is stored as all offsets first and then all dimensions, not
            // interleaved, so 2 rects are read as offset, offset, dimension, dimension.
            for (int i = 0; i < numCollisionRects; i++)
            {
                collisionRectOffsets.Add(input.ReadVector2());
            }

            for (int i = 0; i < numCollisionRects; i++)
            {
                collisionRectDimensions.Add(input.ReadVector2());
            }

            // The size type is stored as an Int32 and cast without a range check, so any integer
            // loads as a ShipSizeType value.
            ShipSizeType sizeType = (ShipSizeType)input.ReadInt32();

            // Value, speed and description come after the size type and are the last fields in the
            // record.
            float shipValue = input.ReadSingle();
            float speed = input.ReadSingle();
            string description = input.ReadString();
            // The locals are assigned in one initializer, so the struct is built only after every
            // read has completed; each list is the one just filled, not a copy.
            return new ShipAttributes()
            {
                Name = name,
                FileName = fileName,
                TurretName = turretName,
                GunName = gunName,
                Scale = scale,
                CollisionRadius = collisionRadius,
                RotationalSpeed = rotationalSpeed,
                Weight = weight,
                Thrust = thrust,
                MaxArmor = maxArmor,
                MaxEnergy = maxEnergy,
                MaxShields = maxShields,
                EnergyRechargeRate = energyRechargeRate,
                ShieldRechargeRate = shieldRechargeRate,
                NumGuns = numGuns,
                NumTurrets = numTurrets,
                NumEngines = numEngines,
                NumCollisionRects = numCollisionRects,
                NumPowerOrbSlots = numPowerOrbSlots,
                GunOffsets = gunOffsets,
                TurretOffsets = turretOffsets,
                EngineOffsets = engineOffsets,
                CollisionRectOffsets = collisionRectOffsets,
                CollisionRectDimensions = collisionRectDimensions,
                SizeType = sizeType,
                ShipValue = shipValue,
                Speed = speed,
                Description = description
            };
        }
    }
}
