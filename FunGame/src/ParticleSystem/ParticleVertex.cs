/*
 * Vertex layout for particles: the fields are packed in the order position, velocity, time, then
 * three 4-byte colors. The element table gives each field's byte offset, format and shader usage
 * to match that order. Velocity goes in as the normal, time as a texture coordinate, and the
 * colors as color usages 0 to 2.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame.ParticleSystem
{
    struct ParticleVertex
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;
        public Color MaxColor;
        public Color MinColor;

        /// <summary>
        /// Seven floats (position 3, velocity 3, time 1) plus three 4-byte colors make 28 + 12 = 40
        /// bytes.
        /// </summary>
        public const int SizeInBytes = 7 * sizeof(float) + 12 * sizeof(byte);

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(sizeof(float) * 6, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(sizeof(float) * 7, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(sizeof(float) * 7 + sizeof(byte) * 4, VertexElementFormat.Color, VertexElementUsage.Color, 1),
            new VertexElement(sizeof(float) * 7 + sizeof(byte) * 8, VertexElementFormat.Color, VertexElementUsage.Color, 2)
        };
    }
}
