using System.Linq;
using Microsoft.Xna.Framework;

namespace FunGame
{
	class GOB
	{

		public GOB()
		{
		}

        // Examine the enemy ship and return the player target it should attack, preferring the one
        // 1) closest to player ship, or
        // 2) closest to player station
        //
        // If player ship is invulnerabile or destroyed, search only on distances from player station
        // else If station is destroyed, search only from the perspective of player ship
		public Entity Update(Ship enemyShip, Ship playerShip, Ship playerBase)
		{
			float stationScore = 0.0f;
			float shipScore = 0.0f;

			// Get enemy ship distance from player ship
			Vector2 enemyVector = enemyShip.K.position - playerShip.K.position;
            float normDist1 = enemyVector.Length();

			// Get enemy ship distance from player station
			enemyVector = enemyShip.K.position - playerBase.K.position;
            float normDist2 = enemyVector.Length();

			// FACTOR: Enemy ships should treat the player's station as a further away target; as if it's 
			// 5km further from the ship
			if (normDist2 < 5000.0f)
			{
				stationScore = 1000.0f;
			}
			else
			{
				stationScore = 3000.0f - (normDist2 + 5000.0f);
			}

			shipScore = 3000.0f - normDist1;

			if ((shipScore > stationScore && !playerShip.Removable) || playerBase.Removable)
			{
			    return playerShip;
			}
			else
			{
			    if (!playerBase.Removable)
			    {
			        return playerBase;
			    }
			    return null;
			}
		}
	}

}
