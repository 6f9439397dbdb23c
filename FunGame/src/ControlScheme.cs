/*
 * Defines how gamepad input is bound to named actions and reported. InputValues holds one reading
 * as a button state, an analog value and a stick vector, and keeps the button state and analog
 * value in step with each other. ControlScheme keeps a map from buttons to actions and a reverse
 * map, plus the same pair for thumbsticks. Under the Swap rule, rebinding an action trades
 * bindings so each action keeps a single control. TriggerAction wraps a reading into
 * ActionTriggerArgs and raises ActionTriggered.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    public struct InputValues
    {
        #region Fields

        private InputTriggerType buttonTriggerType;
        private float analogValue;
        private Vector2 stickValue;

        #endregion

        #region Constructor/Privates

        /// <summary>
        /// A stick reading always counts as Released with an analog value of 0; only the vector
        /// carries data.
        /// </summary>
        public InputValues(Vector2 _value)
        {
            buttonTriggerType = InputTriggerType.Released;
            analogValue = 0.0f;
            stickValue = _value;
        }

        public InputValues(float _analogValue)
        {
            analogValue = _analogValue;
            // Any positive analog value counts as Held, and zero or a negative value counts as
            // Released.
            if (analogValue > 0.0f)
                buttonTriggerType = InputTriggerType.Held;
            else
                buttonTriggerType = InputTriggerType.Released;
            stickValue = new Vector2();
        }

        public InputValues(InputTriggerType _value)
        {
            buttonTriggerType = _value;
            // Held and Pressed both map to a full analog value of 1; every other state maps to 0.
            if (buttonTriggerType == InputTriggerType.Held || buttonTriggerType == InputTriggerType.Pressed)
                analogValue = 1.0f;
            else
                analogValue = 0.0f;
            stickValue = new Vector2();
        }

        #endregion

        #region Properties

        public InputTriggerType ButtonTriggerType
        {
            get { return buttonTriggerType; }
            set
            {
                buttonTriggerType = value;
                if (buttonTriggerType == InputTriggerType.Held || buttonTriggerType == InputTriggerType.Pressed)
                    analogValue = 1.0f;
                else
                    analogValue = 0.0f;
            }
        }

        public float AnalogValue
        {
            get { return analogValue; }
            set
            {
                analogValue = value;
                if (analogValue > 0.0f)
                    buttonTriggerType = InputTriggerType.Held;
                else
                    buttonTriggerType = InputTriggerType.Released;
            }
        }

        public Vector2 StickValaue
        {
            get { return stickValue; }
            set { stickValue = value; }
        }

        #endregion
    }

    public class ControlScheme
    {
        /// <summary>
        /// Set to Swap in the constructor. Under any other rule only the forward map is written,
        /// and the reverse map is not updated.
        /// </summary>
        private ControlSchemeRule rule;

        private Dictionary<Buttons, string> actionMap;
        private Dictionary<string, Buttons> reverseMap;

        private Dictionary<ThumbSticks, string> actionMapSticks;
        private Dictionary<string, ThumbSticks> reverseMapSticks;

        public delegate void ActionTriggerDelegate(ActionTriggerArgs args);
        public event ActionTriggerDelegate ActionTriggered;

        public ControlScheme()
        {
            rule = ControlSchemeRule.Swap;
            actionMap = new Dictionary<Buttons, string>();
            reverseMap = new Dictionary<string, Buttons>();
            actionMapSticks = new Dictionary<ThumbSticks, string>();
            reverseMapSticks = new Dictionary<string, ThumbSticks>();
        }

        public void SetAction(Buttons button, string action)
        {
            // Example: A is bound to "Jump" and B to "Fire". SetAction(B, "Jump") finds Jump on A,
            // so A takes "Fire". Then "Jump" moves to B, and the two buttons have swapped.
            if (rule == ControlSchemeRule.Swap)
            {
                if (reverseMap.ContainsKey(action))
                {
                    Buttons oldButton = reverseMap[action];
                    if (oldButton != button)
                    {
                        if (actionMap.ContainsKey(button))
                        {
                            string oldAction = actionMap[button];
                            actionMap[oldButton] = oldAction;
                            reverseMap[oldAction] = oldButton;
                        }
                        else
                            actionMap.Remove(oldButton);
                    }
                }
                else if (actionMap.ContainsKey(button))
                    reverseMap.Remove(actionMap[button]);
                reverseMap[action] = button;
            }
            actionMap[button] = action;
        }

        /// <summary>
        /// Follows the same swap rules as SetAction, using the two thumbstick maps.
        /// </summary>
        public void SetStickAction(ThumbSticks stick, string action)
        {
            if (rule == ControlSchemeRule.Swap)
            {
                if ( reverseMapSticks.ContainsKey(action))
                {
                    ThumbSticks oldStick = reverseMapSticks[action];
                    if (oldStick != stick)
                    {
                        if (actionMapSticks.ContainsKey(stick))
                        {
                            string oldAction = actionMapSticks[stick];
                            actionMapSticks[oldStick] = oldAction;
                            reverseMapSticks[oldAction] = oldStick;
                        }
                        else
                            actionMapSticks.Remove(oldStick);
                    }
                }
                else if (actionMapSticks.ContainsKey(stick))
                    reverseMapSticks.Remove(actionMapSticks[stick]);
                reverseMapSticks[action] = stick;
            }
            actionMapSticks[stick] = action;
        }

        public void TriggerAction(string actionString, InputValues triggerType, Nullable<TimeSpan> holdDuration)
        {
            // With no subscribers the reading is dropped.
            if (ActionTriggered != null)
                ActionTriggered(new ActionTriggerArgs(actionString, triggerType, holdDuration));
        }
    }

    public struct ActionTriggerArgs
    {
        #region Fields

        private string action;
        private InputValues type;
        private Nullable<TimeSpan> holdDuration;

        #endregion

        #region Properties

        public string Action
        {
            get { return action; }
        }

        public InputValues InputValueType
        {
            get { return type; }
        }

        public Nullable<TimeSpan> Duration
        {
            get
            {
                // Reading Duration on a Released event throws ArgumentException. A held event
                // created with a null duration throws ArgumentNullException.
                if (type.ButtonTriggerType == InputTriggerType.Released)
                    throw new ArgumentException("Cannot use the hold duration since the trigger event is released (not being held).");
                if (holdDuration == null)
                    throw new ArgumentNullException("Cannot use the hold duration since it's null.");
                return holdDuration; 
            }
        }

        #endregion

        #region Constructor

        public ActionTriggerArgs(string actionName, InputValues inputTriggerType, Nullable<TimeSpan> duration)
        {
            action = actionName;
            type = inputTriggerType;
            // Released events always store a null duration, whatever value was passed in.
            if (type.ButtonTriggerType == InputTriggerType.Released)
                holdDuration = null;
            else
                holdDuration = duration;
        }

        #endregion
    }
}
