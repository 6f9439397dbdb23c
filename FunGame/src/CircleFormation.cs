/*
 * Collects ships for a formation and keeps a running total of their collision diameters beside a
 * settable radius. Ships are then placed one at a time by list index.
 */
using System.Collections.Generic;
using SharedContent;
using Microsoft.Xna.Framework;

namespace FunGame
{
	public class CircleFormation
    {
        private List<Ship> ships = new List<Ship>();
		public List<Ship> Ships { get { return ships; } }
		private float radius;
		public float Radius { get { return radius; } set { radius = value; } }
		private float diamaterTotalofShips;
		public float DiamaterTotalofShips { get { return diamaterTotalofShips; } }
		public int NumShips { get { return ships.Count; } }

        public void AddShip(Ship newShip)
        { 
            ships.Add(newShip);
            // Only AddShip updates the total, so ships added straight through the Ships list are
            // not counted.
            diamaterTotalofShips += newShip.Attributes.CollisionRadius * 2.0f;
        }

        public void SetShipPosition(int index, Vector2 position)
        {
            ships[index].K.position = position;
        }
 	}
    public class Grouping
    {
        public List<ShipType> EnemyNames = new List<ShipType>();
    }
}
