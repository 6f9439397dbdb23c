/*
 * Keeps network-visible objects in three dictionaries keyed by network id: player ships, NPC ships
 * and enemies. NPC ids come from a pool of integers 0 to maxShips - 1 that HostAddNPCShip takes
 * from and RemoveNPCShip returns to, while AddNPCShip registers a given id and removes it from the
 * pool. Failed adds and removes are caught, and most of them post an on-screen notification
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using FunGame.ParticleSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    public class NetworkShips
    {
        public Dictionary<int, Ship> playerShips = new Dictionary<int, Ship>();
        public Dictionary<int, Ship> npcShips = new Dictionary<int, Ship>();
        public Dictionary<int, Enemy> enemies = new Dictionary<int, Enemy>();

        /// <summary>
        /// Free NPC ids; the front of the list is handed out first and released ids go to the back.
        /// </summary>
        List<int> availableIds = new List<int>();
        /// <summary>
        /// Only the player-ship add and remove lock this object; the NPC and enemy dictionaries are
        /// changed without it.
        /// </summary>
        public Object SyncObject = new Object(); // Used for locks
        
        
        public NetworkShips(int maxShips)
        {
            for (int i = 0; i < maxShips; i++)
            {
                availableIds.Add(i);
            }
        }
        /// <summary>
        /// Dictionary.Remove returns false for an unknown id rather than throwing, so a missing
        /// ship is silently ignored.
        /// </summary>
        public void RemovePlayerShip(int id)
        {
            try
            {
                lock (SyncObject)
                {
                    playerShips.Remove(id);
                }
            }
            catch
            {
                NotificationSystem.AddNotification("Error removing player ship " + id.ToString() + ". Please report this to the idiot dev.", Vector2.Zero, Color.White, false, true, 0);
            }
        }
        /// <summary>
        /// The id goes back to the end of the free pool even if no ship had it.
        /// </summary>
        public void RemoveNPCShip(int id)
        {
            try
            {
                npcShips.Remove(id);
                availableIds.Add(id);
            }
            catch
            {
                NotificationSystem.AddNotification("Error removing NPC ship " + id.ToString() + ". Please report this to the idiot dev.", Vector2.Zero, Color.White, false, true, 0);
            }
        }

        public void RemoveEnemy(int id)
        {
            try
            {
                enemies.Remove(id);
            }
            catch
            {
                NotificationSystem.AddNotification("Error removing enemy AI  " + id.ToString() + ". Please report this to the idiot dev.", Vector2.Zero, Color.White, false, true, 0);
            }
        }

        /// <summary>
        /// NetworkID is set before the insert; adding an id that already exists throws, which the
        /// catch turns into a notification.
        /// </summary>
        public void AddPlayerShip(Ship ship, int id)
        {
            try
            {
                lock (SyncObject)
                {
                    ship.NetworkID = id;
                    playerShips.Add(id, ship);
                }
            }
            catch
            {
                NotificationSystem.AddNotification("Error adding player ship " + id.ToString() + ". Please report this to the idiot dev.", Vector2.Zero, Color.White, false, true, 0);
            }
        }
        /// <summary>
        /// Takes the first free id; an empty pool makes availableIds[0] throw, which is reported as
        /// a notification and no ship is added.
        /// </summary>
        public void HostAddNPCShip(Ship ship)
        {
            try
            {
                ship.NetworkID = availableIds[0];
                npcShips.Add(availableIds[0], ship);
                availableIds.RemoveAt(0);
            }
            catch
            {
                NotificationSystem.AddNotification("Error adding HOST NPC ship. Please report this to the idiot dev.", Vector2.Zero, Color.White, false, true, 0);
            }

        }
        /// <summary>
        /// Removing the id from the pool stops HostAddNPCShip from handing it out again; a failed
        /// add returns without any notice.
        /// </summary>
        public void AddNPCShip(Ship ship, int id)
        {
            try
            {
                ship.NetworkID = id;
                npcShips.Add(id, ship);
                availableIds.Remove(id);
            }
            catch
            {
                return;
            }

        }
        /// <summary>
        /// A duplicate id is ignored silently and the existing enemy stays.
        /// </summary>
        public void AddEnemy(Enemy enemy, int id)
        {
            try
            {
                enemies.Add(id, enemy);
            }
            catch
            {
                return;
            }
        }
        public bool DoesPlayerShipExist(int id)
        {
            return playerShips.ContainsKey(id);
        }
        public bool DoesNPCShipExist(int id)
        {
            return npcShips.ContainsKey(id);
        }
        public bool DoesEnemyExist(int id)
        {
            return enemies.ContainsKey(id);
        }
        /// <summary>
        /// The Get methods index the dictionary directly and throw KeyNotFoundException for unknown
        /// ids, so callers check with the matching Does...Exist first.
        /// </summary>
        public Ship GetPlayerShip(int id)
        {
            return playerShips[id];
        }
        public Ship GetNPCShip(int id)
        {
            return npcShips[id];
        }
        public Enemy GetEnemy(int id)
        {
            return enemies[id];
        }

    }
}
