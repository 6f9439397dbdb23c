using Microsoft.Xna.Framework;
namespace FunGame
{
    /// <summary>
    /// The starting state of a machine shared by many enemies; each enemy keeps its own CurrentState.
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

        /// <summary>
        /// Follows the first transition of the enemy's state that fires, then queues that state's
        /// behaviour in enemy.Actions, which Enemy.Update runs.
        /// </summary>
        public void Update(Enemy enemy, Scene scene)
        {
            triggeredTransition = null;
            foreach (Transition transition in enemy.CurrentState.Transitions)
            {
                if (transition != null && transition.IsTriggered(enemy, scene))
                {
                    triggeredTransition = transition;
                    break;
                }
            }
            if (triggeredTransition != null) { enemy.CurrentState = triggeredTransition.TargetState; }
            enemy.Actions.Clear();
            enemy.Actions.Add(enemy.CurrentState.Action);
        }
    }
}
