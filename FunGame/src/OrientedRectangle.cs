/*
 * Tests whether a point falls inside a rectangle centred on a position and rotated by its own
 * orientation plus a parent's.
 */
using Microsoft.Xna.Framework;

namespace FunGame
{
	/*
	 * OrientedRectangle - Used to check if points are within it.
	 */
	public class OrientedRectangle
	{
		private Vector2 position;
		private Vector2 dimensions;
		private float orientation;

		public Vector2 Position
		{
			get { return position; }
			set { position = value; }
		}

		public Vector2 Dimensions
		{
			get { return dimensions; }
			set { dimensions = value; }
		}

		public float Orientation
		{
			get { return orientation; }
			set { orientation = value; }
		}

		public void SetPosition(Vector2 pos)
		{
			position = pos;
		}

		public bool Contains(Vector2 point, float parentOrientation)
		{
			// transform the global point into the rectangle local space
			point -= position;
			// Rotating by the negated total angle undoes the rectangle's rotation, so the point
			// can be checked against axis-aligned half extents.
			float i = -(orientation + parentOrientation);
			float cos = (float)System.Math.Cos(i);
			float sin = (float)System.Math.Sin(i);

			float x = point.X;
			point.X = (point.X * cos - point.Y * sin);
			point.Y = (point.Y * cos + x * sin);

			// Points on an edge count as inside: with a width of 10, a local X of exactly 5
			// passes.
			if (point.X < -dimensions.X / 2 || point.X > dimensions.X / 2)
				return false;

			if (point.Y < -dimensions.Y / 2 || point.Y > dimensions.Y / 2)
				return false;

			return true;
		}
	}
}
