/*
 * Describes a fixed map entity as a position plus a neutral type, and reads it from compiled
 * content.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace SharedContent
{
    public struct StaticEntity
    {
        public Vector2 Position;
        public NeutralType Type;
    }

    public enum NeutralType
    {
        EnemyGate,
        FriendlyGate,
        FriendlyPlanet,
        EnemyPlanet,
        FriendlyStation,
        HiddenTarget,
    }


    public class StaticEntityReader : ContentTypeReader<StaticEntity>
    {
        protected override StaticEntity Read(ContentReader input, StaticEntity existingInstance)
        {
            StaticEntity staticEntity = new StaticEntity();
            staticEntity.Position = input.ReadVector2();
            // The type is stored as a 32-bit integer and cast directly, so a stored 2 yields
            // FriendlyPlanet, and a value outside 0 to 5 becomes an unnamed enum value rather than
            // an error.
            staticEntity.Type = (NeutralType)input.ReadInt32();
            return staticEntity;
        }
    }
}
