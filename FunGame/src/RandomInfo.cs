/*
 * Provides a process-wide random source and helpers built on it. ThreadSafeRandom takes a lock
 * around Next() and NextDouble(), and RandomMath draws every helper value through NextDouble on
 * one shared instance.
 */
using System;
using Microsoft.Xna.Framework;

namespace FunGame
{
    public class ThreadSafeRandom : Random
    {
        private object syncObject = new object();

        // Implement Random.Next() to always acquire a lock
        public override int Next()
        {
            lock (syncObject)
            {
                return base.Next();
            }
        }

        public override double NextDouble()
        {
            lock (syncObject)
            {
                return base.NextDouble();
            }
        }
    }

    public static class RandomMath
    {
        static ThreadSafeRandom random = new ThreadSafeRandom();

        public static Random Random
        {
            get { return random; }
        }

        public static float RandomBetween(float minimum, float maximum)
        {
            // The result lies from minimum up to just below maximum.
            return minimum + (float)random.NextDouble() * (maximum - minimum);
        }

        public static int RandomIntBetween(int minimum, int maximum)
        {
            // Both bounds are included: with 1 and 3, the range factor is 2.99999, so results are
            // 1, 2 or 3.
            return minimum + (int)((float)random.NextDouble() * ((float)maximum - minimum + .99999f));
        }

        public static Vector2 RandomDirection()
        {
            float angle = RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public static Vector2 RandomDirection(float minimumAngle, float maximumAngle)
        {
            // Angles are given in degrees and shifted by a quarter turn, so 0 gives the vector (0,
            // -1).
            float angle = RandomBetween(MathHelper.ToRadians(minimumAngle), MathHelper.ToRadians(maximumAngle)) - MathHelper.PiOver2;
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }
}
