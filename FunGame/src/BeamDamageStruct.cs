/*
 * Bundles one damage amount with the attacker's ID and network entity type, the damage type and an
 * EMP flag, so they travel as one value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using SharedContent;

namespace FunGame
{
    public struct BeamDamageStruct
    {
        public float Damage;
        public int AttackerID;
        public NetworkEntityType networkEntityType;
        public DamageType DamageType;
        public bool HasEmpEffect;
    }
}
