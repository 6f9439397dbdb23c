/*
 * Converts between direction vectors and angles in radians, wraps angles into [-π, π], and
 * measures the unsigned shortest turn between two angles.
 */
using System;
using Microsoft.Xna.Framework;

namespace FunGame
{
    public static class AngleHelper
    {
        public static double GetAngle(Vector2 vector)
        {
            return Math.Atan2(vector.Y, vector.X);
        }

        public static double ClampAngle(double angle)
        {
            // The C# % keeps the dividend's sign, so the remainder lies in (-2π, 2π). The two
            // checks below fold it into [-π, π]; for example, 3π/2 becomes -π/2.
            angle = angle % (2 * Math.PI);
            if (angle > Math.PI)
            {
                angle = -2 * Math.PI + angle;
            }
            if (angle < -Math.PI)
            {
                angle = 2 * Math.PI + angle;
            }
            return angle;
        }

        public static double AngularDistance(double angle1, double angle2)
        {
            double distance = angle1 - angle2;
            distance = ClampAngle(distance);
            return Math.Abs(distance);
        }

        public static Vector2 ToVector(double angle)
        {
            Vector2 vector = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            return vector;
        }
    }
}
