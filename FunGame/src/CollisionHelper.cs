/*
 * Provides 2D collision tests between line segments, rotated rectangles and circles as static
 * methods with no shared state. LineOrientedRectangleIntersect builds the rectangle's four
 * world-space corners and passes each edge to LineLineIntersect, keeping the hit nearest the
 * segment's start. CircleLineCollide works on its own: it finds the point of a segment closest to
 * a circle centre and fills a caller-supplied result with the contact point, the normal and the
 * penetration depth.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FunGame
{
    public static class CollisionHelper
    {
        // Returns true if LINE SEGMENT A, B intersects with the given OrientedRectangle, and 
        // stores the closest intersection (if any) in POINT
        public static bool LineOrientedRectangleIntersect(OrientedRectangle or, Vector2 a, Vector2 b, float parentOrientation, out Vector2 point)
        {
            // The rectangle's own orientation is added to its parent's, so a rectangle attached to
            // a rotated object is tested at its world orientation.
            float angle = or.Orientation + parentOrientation;

            bool intersect = false;

            float sin = (float)Math.Sin(angle);
            float cos = (float)Math.Cos(angle);

            // Corners start centred on the origin at plus or minus half the dimensions; for
            // Dimensions (4, 2) they are (-2, 1), (2, 1), (-2, -1) and (2, -1).
            Vector2 topLeft = new Vector2(-or.Dimensions.X / 2.0f, or.Dimensions.Y / 2.0f);
            Vector2 topRight = new Vector2(or.Dimensions.X / 2.0f, or.Dimensions.Y / 2.0f);

            Vector2 bottomLeft = new Vector2(-or.Dimensions.X / 2.0f, -or.Dimensions.Y / 2.0f);
            Vector2 bottomRight = new Vector2(or.Dimensions.X / 2.0f, -or.Dimensions.Y / 2.0f);


            // Standard 2D rotation by the combined angle; at 90 degrees (cos 0, sin 1) the
            // top-left corner (-2, 1) becomes (-1, -2).
            Vector2 topLeft_T = new Vector2((topLeft.X * cos) - (topLeft.Y * sin), (topLeft.Y * cos) + (topLeft.X * sin));
            Vector2 topRight_T = new Vector2((topRight.X * cos) - (topRight.Y * sin), (topRight.Y * cos) + (topRight.X * sin));
            Vector2 bottomLeft_T = new Vector2((bottomLeft.X * cos) - (bottomLeft.Y * sin), (bottomLeft.Y * cos) + (bottomLeft.X * sin));
            Vector2 bottomRight_T = new Vector2((bottomRight.X * cos) - (bottomRight.Y * sin), (bottomRight.Y * cos) + (bottomRight.X * sin));


            // Corners are moved to the rectangle's position and ordered top-left, bottom-left,
            // bottom-right, top-right, so the pairs v1-v2, v2-v3, v3-v4 and v4-v1 are the four
            // edges.
            Vector2 v1 = new Vector2(or.Position.X + topLeft_T.X, or.Position.Y + topLeft_T.Y);
            Vector2 v2 = new Vector2(or.Position.X + bottomLeft_T.X, or.Position.Y + bottomLeft_T.Y);
            Vector2 v3 = new Vector2(or.Position.X + bottomRight_T.X, or.Position.Y + bottomRight_T.Y);
            Vector2 v4 = new Vector2(or.Position.X + topRight_T.X, or.Position.Y + topRight_T.Y);

            
            Vector2 closestPoint = Vector2.Zero;
            // Distances are compared squared, so with this start value a hit farther than about
            // 31623 units from A is never recorded.
            float closestDistance = 1000000000f;

            // If no edge is crossed, point stays zero and the method returns false.
            point = Vector2.Zero;

            // Compare sides of oriented rectangle with given line segment to check for intersection,
            // then select the point closest to point A, if there are multiple intersection points
            if (CollisionHelper.LineLineIntersect(a, b, v1, v2, out closestPoint))
            {
                float distance = Vector2.DistanceSquared(a, closestPoint);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    point = closestPoint;
                    intersect = true;
                }
            }

            if (CollisionHelper.LineLineIntersect(a, b, v2, v3, out closestPoint))
            {
                float distance = Vector2.DistanceSquared(a, closestPoint);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    point = closestPoint;
                    intersect = true;
                }
            }

            if (CollisionHelper.LineLineIntersect(a, b, v3, v4, out closestPoint))
            {
                float distance = Vector2.DistanceSquared(a, closestPoint);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    point = closestPoint;
                    intersect = true;
                }
            }

            if (CollisionHelper.LineLineIntersect(a, b, v4, v1, out closestPoint))
            {
                float distance = Vector2.DistanceSquared(a, closestPoint);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    point = closestPoint;
                    intersect = true;
                }
            }

            return intersect;
        }

        // Sets POINT to the point on which the two line segments intersect,
        // returns true if the two line segments intersect.  If the two lines
        // do not intersect, then POINT is zero
        //
        // Based on this algorithm: http://www.idevgames.com/forum/archive/index.php/t-18662.html
        public static bool LineLineIntersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d, out Vector2 point)
        {
            point = Vector2.Zero;

            double ua, ub;
            // num1 is the cross product of the two direction vectors; it is zero when the segments
            // are parallel or collinear or one has zero length, and each of these cases reports no
            // intersection.
            double num1 = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
            if (num1 == 0.0)
            {
                return false;
            }


            // ua is the fraction along AB and ub the fraction along CD at which the infinite lines
            // meet. Example: A (0, 0), B (2, 0), C (1, -1), D (1, 1) give num1 4, num2 2 and num3
            // 2, so ua and ub are both 0.5 and the point is (1, 0).
            double num2 = (a.Y - c.Y) * (d.X - c.X) - (a.X - c.X) * (d.Y - c.Y);
            ua = num2 / num1;

            double num3 = (a.Y - c.Y) * (b.X - a.X) - (a.X - c.X) * (b.Y - a.Y);
            ub = num3 / num1;

            // Only calculate line intersection if BOTH segments intersect
            if (ua < 0.0 || ua > 1.0 || ub < 0.0 || ub > 1.0)
            {
                return false;
            }

            // The bounds above are inclusive, so touching an endpoint counts as a hit; the point
            // is interpolated along AB with ua in double precision and then cast to float.
            point.X = (float)(a.X + ua * (b.X - a.X));
            point.Y = (float)(a.Y + ua * (b.Y - a.Y));
            return true;
        }

        // See this for more information: http://en.wikipedia.org/wiki/Projection_%28linear_algebra%29#Line_projection
        public static bool CircleLineCollide(Vector2 center, float radius, Vector2 lineStart, Vector2 lineEnd, ref CircleLineCollisionResult result)
        {
            // v runs from the segment start to the centre and d along the segment; their dot
            // product divided by the squared length of d gives the projection parameter of the
            // centre on the segment.
            Vector2 v = center - lineStart;
            Vector2 d = lineEnd - lineStart;

            float dSqrMagnitude = d.LengthSquared();

            // Precondition: line points must not be coincident
            if (dSqrMagnitude <= 0.0f)
            {
                // result is left untouched on this early return.
                return false;
            }

            float s = Vector2.Dot(v, d);
            float scalar = s / dSqrMagnitude;

            // Projection vector ends up before or after line segment
            if (scalar < 0f)
            {
                // Clamping the parameter to 0..1 makes the nearest point an endpoint when the
                // centre projects outside the segment.
                scalar = 0f;
            }
            else if (scalar > 1f)
            {
                scalar = 1f;
            }

            // Point and Normal are written even when there is no collision; in that case Normal is
            // the unnormalised vector from the point to the centre.
            result.Point = lineStart + (scalar * d);
            result.Normal = center - result.Point;

            float normalSqrMagnitude = result.Normal.LengthSquared();
            float radiusSqr = radius * radius;

            // Example: centre (5, 3), radius 4, segment (0, 0) to (10, 0) give scalar 0.5, point
            // (5, 0) and squared normal length 9, which is within 16, so Normal becomes (0, 1) and
            // Distance is 4 - 3 = 1.
            if (normalSqrMagnitude <= radiusSqr)
            {
                // A centre lying exactly on the segment leaves Normal at zero, because normalising
                // a zero vector is skipped.
                if (normalSqrMagnitude > 0f)
                {
                    result.Normal.Normalize();
                }
                // Distance is the penetration depth, meaning how far the circle reaches past the
                // segment.
                result.Distance = radius - ((center - result.Point).Length());
                result.Collision = true;
            }
            else
            {
                result.Collision = false;
            }

            return result.Collision;
        }
    }
}
