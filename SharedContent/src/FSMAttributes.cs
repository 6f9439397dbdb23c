/*
 * Holds four string-keyed dictionaries behind plain get/set properties that add no logic. Two of
 * them map a key to a list of strings, and two map a key to a single string.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace SharedContent
{
    public class FSMAttributes
    {
        #region Fields

        /// <summary>
        /// None of the four fields is initialized here, so each property returns null until a
        /// caller assigns a dictionary.
        /// </summary>
        Dictionary<string, List<string>> stateBehaviors;
        Dictionary<string, List<string>> stateTransitions;
        Dictionary<string, string> transitionBehavior;
        Dictionary<string, string> transitionTarget;
        #endregion

        #region Properties

        public Dictionary<string, List<string>> StateBehaviors
        {
            get { return stateBehaviors; }
            set { stateBehaviors = value; }
        }

        public Dictionary<string, List<string>> StateTransitions
        {
            get { return stateTransitions; }
            set { stateTransitions = value; }
        }

        public Dictionary<string, string> TransitionBehavior
        {
            get { return transitionBehavior; }
            set { transitionBehavior = value; }
        }

        public Dictionary<string, string> TransitionTarget
        {
            get { return transitionTarget; }
            set { transitionTarget = value; }
        }
        #endregion
    }
}
