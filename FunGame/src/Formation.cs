/*
 * Groups enemy ships into one formation: a leader, which may be null, and a squadron list that
 * passes orders on and reports whether every member has returned. GiveOrders sends the same target
 * to each non-leader member below ExtraLarge size, and an attack order also marks those members as
 * not returned. AreShipsReturned reads that flag and SetShipsReturned sets it again. IsRemovable
 * becomes true once the squadron is empty and the leader is null or removable.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace FunGame
{
    public class Formation
    {
        private Enemy leader = null;
        /// <summary>
        /// The capacity of 24 only presizes the list; more ships can still be added.
        /// </summary>
        private List<Enemy> squadron = new List<Enemy>( 24 );

        public Formation()
        {
            
        }

        public void Initialize()
        {
            this.squadron.Clear();
            this.leader = null;
        }

        public bool IsRemovable()
        {
            // A leader that is null counts as gone, so a formation without a leader is removable
            // as soon as its squadron is empty.
            return (this.leader == null || this.leader.Removable) && this.squadron.Count == 0;
        }

        public void GiveOrders( Target target )
        {
            foreach(Enemy e in this.squadron)
            {
                // Ships of size ExtraLarge or larger ignore squadron orders.
                if (e != this.leader && e.Ship.Attributes.SizeType < SharedContent.ShipSizeType.ExtraLarge)
                {
                    e.RecieveOrders(target);
                    // Clearing Returned here makes AreShipsReturned report false until
                    // SetShipsReturned runs or each member sets its own flag again.
                    if (target.TargetType == TargetType.Attack)
                        e.Returned = false;
                }
            }
        }

        public Enemy Leader
        {
            get { return leader; }
            set { leader = value; }
        }

        /// <summary>
        /// An empty squadron reports true, because no member has Returned set to false.
        /// </summary>
        public bool AreShipsReturned ()
        {
            foreach(Enemy e in this.squadron)
            {
                if (e.Returned == false)
                    return false;
            }
            return true;
        }

        public void SetShipsReturned()
        {
            foreach (Enemy e in this.squadron)
            {
                e.Returned = true;
            }
        }

        public List<Enemy> Squadron
        {
            get { return squadron; }
            set { squadron = value; }
        }
    }
}
