/*
 * Builds ProjectileAttributes from compiled content by reading a name, an expiry time and a damage
 * strength from the content stream.
 */
using Microsoft.Xna.Framework.Content;
using SharedContent;


namespace FunGame
{
    public class ProjectileReader : ContentTypeReader<ProjectileAttributes>
    {
        protected override ProjectileAttributes Read(ContentReader input, ProjectileAttributes existingInstance)
        {
            
            // The fields must be read in the same order, and with the same types, as the content
            // writer stored them.
            string name = input.ReadString();

            int expirytTime = input.ReadInt32();

            float damageStrength = input.ReadSingle();

            ProjectileAttributes newattributes = new ProjectileAttributes() { Name = name, ExpiryTime = expirytTime, DamageStrength = damageStrength };


            return newattributes;

        }
    }
}
