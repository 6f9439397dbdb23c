/*
 * ProjectileAttributes is a value type of projectile stats behind plain pass-through properties.
 * ProjectileReader rebuilds one from compiled content by reading nine values in a fixed order and
 * returning a new struct.
 */
using Microsoft.Xna.Framework.Content;

namespace SharedContent
{
    public struct ProjectileAttributes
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
        private int expiryTime;
        public int ExpiryTime
        {
            get { return expiryTime; }
            set { expiryTime = value; }
        }
        private float damageStrength;
        public float DamageStrength
        {
            get { return damageStrength; }
            set { damageStrength = value; }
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
        private float splashDamageRadius;
        public float SplashDamageRadius
        {
            get { return splashDamageRadius; }
            set { splashDamageRadius = value; }
        }
        private ProjectileType projectileType;
        public ProjectileType ProjectileType
        {
            get { return projectileType; }
            set { projectileType = value; }
        }
        /// <summary>
        /// The Value property reads and writes this cost field; there is no separate value field.
        /// </summary>
        private float cost;
        public float Value
        {
            get { return cost; }
            set { cost = value; }
        }
    }

    public class ProjectileReader : ContentTypeReader<ProjectileAttributes>
    {
        /// <summary>
        /// existingInstance is ignored. Reads must match the written layout: two strings, an Int32
        /// expiry time, four floats for damage, scale, collision radius and splash radius, an Int32
        /// type, then a float value. Moving any read shifts every later field.
        /// </summary>
        protected override ProjectileAttributes Read(ContentReader input,
                                                       ProjectileAttributes
                                                           existingInstance)
        {
            string name = input.ReadString();
            string fileName = input.ReadString();
            int expiryTime = input.ReadInt32();
            float damageStrength = input.ReadSingle();
            float scale = input.ReadSingle();
            float collisionRadius = input.ReadSingle();
            float splashDamageRadius = input.ReadSingle();
            // The type is stored as an integer and cast without a check, so a number outside the
            // declared ProjectileType members still loads as that raw value.
            ProjectileType projectileType = (ProjectileType)input.ReadInt32();
            float value = input.ReadSingle();

            // Values are read into locals first and then assigned in one initializer, so the
            // returned struct is built only after every read has completed.
            return new ProjectileAttributes()
            {
                Name = name,
                FileName = fileName,
                ExpiryTime = expiryTime,
                DamageStrength = damageStrength,
                Scale = scale,
                CollisionRadius = collisionRadius,
                SplashDamageRadius = splashDamageRadius,
                ProjectileType = projectileType,
                Value = value
            };
        }
    }
}
