/*
 * Plain result of a circle-line test: hit flag, contact point, normal and distance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    public struct CircleLineCollisionResult
    {
        public bool Collision;
        public Vector2 Point;
        public Vector2 Normal;
        public float Distance;
    }
}
