/*
 * Holds a named state's behaviour and a fixed array of five transition slots, which AddTransition
 * fills in order. FSM.Update tries the slots in that order and skips the empty ones.
 */
using System;
using Microsoft.Xna.Framework;
namespace FunGame
{
    public class State
    {
        public string Name;
        public Behavior Action;
        private Transition[] transitions;
        private int index;

        public Transition[] Transitions
        {
            get { return transitions; }
        }

        public State(string _name)
        {
            Name = _name;
            Action = new Behavior();
            index = 0;
            // A sixth AddTransition call writes past this array and throws
            // IndexOutOfRangeException.
            transitions = new Transition[5];
        }

        public void AddTransition(Transition inTransition)
        {
            transitions[index] = inTransition;
            index++;
        }
    }
}
