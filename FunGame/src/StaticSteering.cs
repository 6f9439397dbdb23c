/*
 * Linear and angular steering output; Add sums another output into this one per component.
 */
using Microsoft.Xna.Framework;

namespace FunGame
{
    public struct StaticSteering
    {
        public Vector2 linear;
        public float angular;

        public void Add(StaticSteering ss)
        {
            linear += ss.linear;
            angular += ss.angular;
        }
    }
}
