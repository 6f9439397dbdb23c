/*
 * Target-selection routines for turret weapons. Each method scans a list of ships, filters them by
 * range and state, and returns the chosen ship as an Entity, or null when none qualifies.
 * UpdateEnemy and UpdateEnemyCarrier choose the list based on the turret's damage type.
 * UpdateFriendly takes its list from the caller and prefers ships at or above a minimum size
 * class. The class keeps no state of its own, so one instance can serve any number of turrets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace FunGame
{
    class TurretGOB      
    {
        public TurretGOB()
        {
            
        }

        /// <summary>
        /// Returns the nearest ship that is in range and visible, is not flagged Removable and is
        /// not the turret's owner. A turret whose position lies inside one of the player base
        /// ship's collision rectangles ignores that ship.
        /// </summary>
        public Entity UpdateEnemy(Weapon enemyTurret, Scene scene)
        {
            // Squared distances are compared, so this starting value rules out any ship about
            // 31623 units away or more.
            float closestDistance = 1000000000.0f;

            Ship closestEnemyShip = null;

            bool isFriendly = false;

            List<Ship> theShips;

            // This relies on the enum order, treating Healing and every value after it as
            // healing damage types.
            if (enemyTurret.Attributes.DamageType >= SharedContent.DamageType.Healing)
            {
                // Healing turrets scan EnemyShips and skip any ship that already has full armor
                // and full shields.
                theShips = scene.EnemyShips;

                isFriendly = true;
            }
            else
            {
                theShips = scene.FriendlyShips;
            }

            

            for(int i = 0; i < theShips.Count; i++)
            {
                Vector2 positionVector = enemyTurret.K.position;

                if (i >= theShips.Count)
                {
                    break;
                }

                Ship theShip = theShips[i];
                if(isFriendly && ( theShip.Armor >= theShip.MaxArmor && theShip.Shields >= theShip.MaxShield))
                {
                    continue;
                }

                Vector2 distVector = positionVector - theShip.K.position;

                float distSquare = distVector.LengthSquared();

                // The range is padded by 1.2 times the target's collision radius and compared
                // squared. A TargetRange of 300 with a radius of 50 gives 360, so distSquare must
                // be below 129600.
                float shipRange = enemyTurret.Attributes.TargetRange + theShip.Attributes.CollisionRadius * 1.2f;


                if (theShip.Removable == false && theShip.Cloaked == false && distSquare < closestDistance && distSquare < shipRange * shipRange && enemyTurret.OwnerId != theShip.PoolID)
                {
                    bool isInsideEnemyShip = false;

                    // The containment test runs only for the player base ship, using that ship's
                    // orientation.
                    if (theShip == scene.PlayerBase.Ship)
                    {
                        foreach (OrientedRectangle rect in theShip.CollisionRects)
                        {
                            if (rect.Contains(positionVector, theShip.K.orientation))
                            {
                                isInsideEnemyShip = true;
                            }

                        }
                    }


                    if (isInsideEnemyShip == false)
                    {
                        closestDistance = distSquare;
                        closestEnemyShip = theShip;
                    }
                }

            }

            return closestEnemyShip;

        }

        /// <summary>
        /// Applies the same filters as UpdateEnemy, but closestDistance moves to every candidate
        /// that passes, while the chosen ship only changes to one with an equal or larger radius.
        /// For example, A at distSquare 400 with radius 50 is chosen. Then B at 100 with radius 20
        /// lowers the bar to 100 but A stays chosen. Then C at 200 with radius 80 is rejected
        /// because 200 is not below 100.
        /// </summary>
        public Entity UpdateEnemyCarrier(Weapon enemyTurret, Scene scene)
        {
            float closestDistance = 1000000000.0f;

            Ship closestEnemyShip = null;

            bool isFriendly = false;

            List<Ship> theShips;

            if (enemyTurret.Attributes.DamageType >= SharedContent.DamageType.Healing)
            {
                theShips = scene.EnemyShips;

                isFriendly = true;
            }
            else
            {
                theShips = scene.FriendlyShips;
            }


            for (int i = 0; i < theShips.Count; i++)
            {
                Vector2 positionVector = enemyTurret.K.position;

                if (i >= theShips.Count)
                {
                    break;
                }

                Ship theShip = theShips[i];
                if (isFriendly && (theShip.Armor >= theShip.MaxArmor && theShip.Shields >= theShip.MaxShield))
                {
                    continue;
                }

                Vector2 distVector = positionVector - theShip.K.position;

                float distSquare = distVector.LengthSquared();

                // Uses the same padded range as UpdateEnemy.
                float shipRange = enemyTurret.Attributes.TargetRange + theShip.Attributes.CollisionRadius * 1.2f;


                if (theShip.Removable == false && theShip.Cloaked == false && distSquare < closestDistance && distSquare < shipRange * shipRange && enemyTurret.OwnerId != theShip.PoolID)
                {
                    bool isInsideEnemyShip = false;

                    if (theShip == scene.PlayerBase.Ship)
                    {
                        foreach (OrientedRectangle rect in theShip.CollisionRects)
                        {
                            if (rect.Contains(positionVector, theShip.K.orientation))
                            {
                                isInsideEnemyShip = true;
                            }

                        }
                    }


                    if (isInsideEnemyShip == false)
                    {
                        closestDistance = distSquare;
                        if (closestEnemyShip == null)
                        {
                            closestEnemyShip = theShip;
                        }
                        else
                        {
                            // An equal radius lets the later, closer ship replace the current
                            // choice.
                            if (theShip.Attributes.CollisionRadius >= closestEnemyShip.Attributes.CollisionRadius)
                            {
                                closestEnemyShip = theShip;
                            }
                        }
                    }
                }

            }

            return closestEnemyShip;

        }

        /// <summary>
        /// Picks a target from the caller's list and prefers ships whose size class is at least
        /// minSize. If no ship in range reaches minSize, the nearest ship in range is returned
        /// instead.
        /// </summary>
        public Entity UpdateFriendly(Weapon turret, List<Ship> enemies, SharedContent.ShipSizeType minSize)
        {
            float closestDist = 1000000000.0f;

            Ship closestEnemy = null;

            

            

            foreach (Ship ship in enemies)
            {
                Vector2 distVector = turret.K.position - ship.K.position;
                

                // Uses the plain, unsquared distance. The range here is TargetRange plus the
                // collision radius, without the 1.2 padding.
                float mag = distVector.Length();
                

                if (ship.Removable == false && mag < turret.Attributes.TargetRange + ship.Attributes.CollisionRadius)
                {
                    bool insideShip = false;

                    // Only ships with a radius above 500 are tested for containment, and only when
                    // the turret is within that radius, so the rectangle checks are skipped for
                    // smaller or farther ships.
                    if (ship.Attributes.CollisionRadius > 500)
                    {
                        if (mag < ship.Attributes.CollisionRadius)
                        {
                            foreach (OrientedRectangle rect in ship.CollisionRects)
                            {
                                if (rect.Contains(turret.K.position, ship.K.orientation))
                                {
                                    insideShip = true;
                                }
                            }
                        }
                    }

                    if (!insideShip)
                    {

                        if (closestEnemy != null)
                        {
                            int shipSize = (int)ship.Attributes.SizeType;
                            int enemySize = (int)closestEnemy.Attributes.SizeType;

                            

                            // A ship that meets minSize replaces a current choice that does not,
                            // whatever the distance. Otherwise a closer ship wins, unless it falls
                            // below minSize while the current choice meets it. For example, with
                            // minSize 2: size 1 at 100 is chosen. Then size 3 at 300 replaces it.
                            // Then size 0 at 50 is rejected.
                            if (shipSize >= (int)minSize && enemySize < (int)minSize)
                            {
                                closestEnemy = ship;
                                closestDist = mag;

                            }
                            else if (mag < closestDist && (enemySize < (int)minSize || shipSize >= (int)minSize))
                            {
                                closestEnemy = ship;
                                closestDist = mag;

                            }
                        }
                        else
                        {
                            closestEnemy = ship;
                            closestDist = mag;
                        }

                    }
                }

            }



            return closestEnemy;

        }
    }
}
