using Microsoft.Xna.Framework;
namespace FunGame
{
    /// <summary>
    /// Holds only the starting state; triggeredTransition is never assigned here.
    /// </summary>
    public class FSM
    {
        private State initialState;
        private Transition triggeredTransition;

        #region Properties
        public State InitialState
        {
            get { return initialState; }
        }
        #endregion

        public FSM(State _initialState)
        {
            initialState = _initialState;
        }
    }
}
