/*
 * Weapon stats are held in a struct whose properties only store and return backing fields.
 * WeaponReader rebuilds one from a content stream by reading every field in a fixed order, then
 * setting the properties. GetWeaponSpecifications compares this weapon with a player weapon passed
 * in and appends display rows to parallel lists, where the same index in each list describes one
 * stat. The percent diffs it produces are relative to the player weapon's values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace SharedContent
{
    public struct WeaponAttributes
    {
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
        private WeaponType weaponType;
        public WeaponType WeaponType
        {
            get { return weaponType; }
            set { weaponType = value; }
        }
        private string projectileFileName;
        public string ProjectileFileName
        {
            get { return projectileFileName; }
            set { projectileFileName = value; }
        }
        private ProjectileType projectileType;
        public ProjectileType ProjectileType
        {
            get { return projectileType; }
            set { projectileType = value; }
        }
        private DamageType damageType;
        public DamageType DamageType
        {
            get { return damageType; }
            set { damageType = value; }
        }
        private int reloadTime;
        public int ReloadTime
        {
            get { return reloadTime; }
            set { reloadTime = value; }
        }
        private float range;
        public float Range
        {
            get { return range; }
            set { range = value; }
        }
        private float seekerRange;
        public float SeekerRange
        {
            get { return seekerRange; }
            set { seekerRange = value; }
        }
        private float targetRange;
        public float TargetRange
        {
            get { return targetRange; }
            set { targetRange = value; }
        }
        private float projectileSpeed;
        public float ProjectileSpeed
        {
            get { return projectileSpeed; }
            set { projectileSpeed = value; }
        }
        private float projectileAccel;
        public float ProjectileAccel
        {
            get { return projectileAccel; }
            set { projectileAccel = value; }
        }
        private float angularRandomness;
        public float AngularRandomness
        {
            get { return angularRandomness; }
            set { angularRandomness = value; }
        }
        private float energyUse;
        public float EnergyUse
        {
            get { return energyUse; }
            set { energyUse = value; }
        }
        private float damageMultiplier;
        public float DamageMultiplier
        {
            get { return damageMultiplier; }
            set { damageMultiplier = value; }
        }
        private Vector2 positionalOffset;
        public Vector2 PositionalOffset
        {
            get { return positionalOffset; }
            set { positionalOffset = value; }
        }
        private float cost;
        /// <summary>
        /// The backing field is named cost, while the property and the reader both use Value.
        /// </summary>
        public float Value
        {
            get { return cost; }
            set { cost = value; }
        }
        private string description;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Rows are appended, never cleared, so callers pass fresh lists or get duplicate rows.
        /// Each diff is (new - old) / old * 100, cut toward zero by the int cast. Example:
        /// damageMultiplier 1.5 against a player 1.0 gives (0.5 / 1.0) * 100 = 50.
        /// </summary>
        public void GetWeaponSpecifications(List<string> specNames, List<float> floatSpecValues, List<int> intSpecValues, List<int> specDiffs, List<string> specUnits, WeaponAttributes playerData)
        {
            // Beam weapons show a fixed 60 instead of shots per second from reload time. Example:
            // reloadTime 250 gives 1000/250 = 4. A reloadTime of 0 gives infinity.
            float shotsPerSecond = ProjectileType == ProjectileType.Beam ? 60 : 1000f / reloadTime;
            // The same rule is applied to the player weapon, so both rates are in shots per second
            // before they are compared.
            float oldShotsPerSecond = playerData.ProjectileType == ProjectileType.Beam ? 60 : 1000f / playerData.ReloadTime;
            float oldDamage = playerData.DamageMultiplier;

            string name = "Damage: ";
            float floatValue = damageMultiplier;
            // No zero guard, so a player DamageMultiplier of 0 makes the diff infinite or NaN
            // before the int cast.
            int specDiff = (int)(((damageMultiplier - oldDamage) / oldDamage) * 100);
            // A single space keeps a unit entry in the list, so all four lists stay the same
            // length.
            string units = " ";
            
            specNames.Add(name);
            floatSpecValues.Add(floatValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);

            // Beams get no rate row, so row counts differ by weapon type and callers must not
            // assume a fixed layout.
            if (ProjectileType != ProjectileType.Beam)
            {
                name = "Rate of Fire: ";
                floatValue = shotsPerSecond;
                // Comparing against a player beam has no meaningful ratio, so the diff is shown as
                // 0.
                if (playerData.ProjectileType != ProjectileType.Beam)
                {
                    // Example: reloadTime 250 against a player 500 gives 4 and 2 shots/s, so (4 -
                    // 2) / 2 * 100 = 100; a shorter reload gives a positive diff.
                    specDiff = (int)(((shotsPerSecond - oldShotsPerSecond) / oldShotsPerSecond) * 100);
                }
                else
                {
                    specDiff = 0;
                }
                units = " Shots/s ";

                specNames.Add(name);
                floatSpecValues.Add(floatValue);
                specDiffs.Add(specDiff);
                specUnits.Add(units);
            }

            // This row is appended for every weapon type, so it is always last. Example: energyUse
            // 3 against a player 4 gives (-1 / 4) * 100 = -25.
            name = "Energy Use: ";
            floatValue = energyUse;
            // No zero guard against a player EnergyUse of 0.
            specDiff = (int)(((energyUse - playerData.EnergyUse) / playerData.EnergyUse) * 100);
            units = " EP/Shot ";

            specNames.Add(name);
            floatSpecValues.Add(floatValue);
            specDiffs.Add(specDiff);
            specUnits.Add(units);
        }
    }

    /// <summary>
    /// As a ContentTypeReader for WeaponAttributes, it is what the XNA content pipeline calls to
    /// load assets of that type.
    /// </summary>
    public class WeaponReader : ContentTypeReader<WeaponAttributes>
    {
        /// <summary>
        /// The projectile file name is read before the enums, and the offset vector comes between
        /// angularRandomness and energyUse. Keep this order in step with the writer.
        /// </summary>
        protected override WeaponAttributes Read(ContentReader input,
                                                   WeaponAttributes
                                                       existingInstance)
        {
            // existingInstance is never read; each call builds a new struct from the stream.
            string name = input.ReadString();
            string fileName = input.ReadString();
            string projectileFileName = input.ReadString();
            // Enums are stored as Int32 and cast without a range check, so an unknown number
            // becomes an undefined enum value rather than an error.
            WeaponType weaponType = (WeaponType)input.ReadInt32();
            ProjectileType projectileType =
                (ProjectileType)input.ReadInt32();
            DamageType damageType = (DamageType)input.ReadInt32();
            int reloadTime = input.ReadInt32();
            float range = input.ReadSingle();
            float seekerRange = input.ReadSingle();
            float targetRange = input.ReadSingle();
            float projectileSpeed = input.ReadSingle();
            float projectileAccel = input.ReadSingle();
            float angularRandomness = input.ReadSingle();
            // ReadVector2 consumes two singles, X then Y, so the writer must emit both at this
            // point.
            Vector2 positionalOffset = input.ReadVector2();
            float energyUse = input.ReadSingle();
            float damageMultiplier = input.ReadSingle();
            float value = input.ReadSingle();
            string description = input.ReadString();
            // The locals are read in stream order first; the initializer then sets the properties,
            // so the order of assignments here does not affect parsing.
            return new WeaponAttributes()
            {
                Name = name,
                FileName = fileName,
                ProjectileFileName = projectileFileName,
                WeaponType = weaponType,
                ProjectileType = projectileType,
                DamageType = damageType,
                ReloadTime = reloadTime,
                Range = range,
                SeekerRange = seekerRange,
                TargetRange = targetRange,
                ProjectileSpeed = projectileSpeed,
                ProjectileAccel = projectileAccel,
                AngularRandomness = angularRandomness,
                PositionalOffset = positionalOffset,
                EnergyUse = energyUse,
                DamageMultiplier = damageMultiplier,
                Value = value,
                Description = description
            };
        }
    }
}
