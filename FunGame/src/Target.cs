/*
 * Pairs a ship with the kind of target it is, such as move or attack.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    public struct Target
    {
        public Ship Ship;
        public TargetType TargetType;
    }
}
