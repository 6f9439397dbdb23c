using System;

namespace FunGame
{
    /// <summary>
    /// Custom event argument which includes the index of the player who
    /// caused the event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the index of the player who triggered this event.
        /// </summary>
        public Microsoft.Xna.Framework.PlayerIndex PlayerIndex { get { return playerIndex; } }
        /// <summary>
        /// Set only in the constructor, so the index cannot change once the event is raised.
        /// </summary>
        Microsoft.Xna.Framework.PlayerIndex playerIndex;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerIndexEventArgs(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // Records which player raised the event, so handlers can respond to that player's
            // input.
            this.playerIndex = playerIndex;
        }

        #endregion
    }
}
