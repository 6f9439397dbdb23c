using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        #region Fields

        /// <summary>
        /// The arrays below are indexed by (int)PlayerIndex, one slot for each player One to Four.
        /// </summary>
        public const int MaxInputs = 4;
        /// <summary>
        /// Stick deflection runs from -1 to 1, and a direction counts only at or beyond 0.45. The
        /// value is applied to both the left and right sticks below.
        /// </summary>
        public const float thumbStickDeadZone = .45f;

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// Set once a pad reports connected and never cleared here, so it stays true after the pad
        /// is unplugged. Comparing it with IsConnected reveals a disconnect.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            // Every slot starts as a default struct: all keys up, sticks at zero, IsConnected
            // false.
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }

        #endregion


        #region Public Methods


        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // Current is copied into last before reading, so the edge checks compare this
                // frame with the previous one. On the first call last is still the default state,
                // so anything held at startup counts as a new press. Update must run once per
                // frame; a second call in the same frame makes last equal current and hides
                // presses.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
        }
        /// <summary>
        /// Helper for checking if a key was newly pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a keypress
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                  out PlayerIndex playerIndex)
        {
            // A press counts only on the frame the key goes from up to down; holding it returns
            // false afterwards. With no controllingPlayer, players are tried from One to Four and
            // the || stops at the first match, so playerIndex names the first player who pressed.
            // When nothing matches it is left as Four, so callers should read it only on true.
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                // The cast relies on PlayerIndex values 0 to 3 matching the array slots.
                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                // Accept input from any player.
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }


        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                     out PlayerIndex playerIndex)
        {
            // The any-player lookup behaves as in IsNewKeyPress: the first match from One to Four
            // wins, and playerIndex is Four on false.
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                // Stick directions are treated as buttons: a press is the frame the axis crosses
                // the 0.45 threshold. For example, X moving from -0.30 to -0.60 fires
                // RightThumbstickLeft, while -0.60 to -0.70 does not.
                if (button == Buttons.RightThumbstickLeft)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Right.X <= -thumbStickDeadZone &&
                            LastGamePadStates[i].ThumbSticks.Right.X >= -thumbStickDeadZone);
                }
                else if (button == Buttons.RightThumbstickRight)
                {
                    // Positive directions mirror the negative ones: current at or above 0.45,
                    // previous at or below it.
                    return (CurrentGamePadStates[i].ThumbSticks.Right.X >= thumbStickDeadZone &&
                             LastGamePadStates[i].ThumbSticks.Right.X <= thumbStickDeadZone);
                }
                else if (button == Buttons.RightThumbstickUp)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Right.Y >= thumbStickDeadZone &&
                            LastGamePadStates[i].ThumbSticks.Right.Y <= thumbStickDeadZone);
                }
                else if (button == Buttons.RightThumbstickDown)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Right.Y <= -thumbStickDeadZone &&
                            LastGamePadStates[i].ThumbSticks.Right.Y >= -thumbStickDeadZone);
                }
                else if (button == Buttons.LeftThumbstickLeft)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Left.X <= -thumbStickDeadZone &&
                            LastGamePadStates[i].ThumbSticks.Left.X >= -thumbStickDeadZone);
                }
                else if (button == Buttons.LeftThumbstickRight)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Left.X >= thumbStickDeadZone &&
                             LastGamePadStates[i].ThumbSticks.Left.X <= thumbStickDeadZone);
                }
                else if (button == Buttons.LeftThumbstickUp)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Left.Y >= thumbStickDeadZone &&
                            LastGamePadStates[i].ThumbSticks.Left.Y <= thumbStickDeadZone);
                }
                else if (button == Buttons.LeftThumbstickDown)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Left.Y <= -thumbStickDeadZone &&
                            LastGamePadStates[i].ThumbSticks.Left.Y >= -thumbStickDeadZone);
                }
                else
                {
                    // Ordinary buttons use the same up-to-down edge test as keys.
                    return (CurrentGamePadStates[i].IsButtonDown(button) &&
                            LastGamePadStates[i].IsButtonUp(button));
                }
            }
            else
            {
                // Accept input from any player.
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Held variant. Left stick directions and ordinary buttons report true on every frame they
        /// stay past the threshold or down. The right stick directions keep the crossing test from
        /// IsNewButtonPress and fire only once per crossing.
        /// </summary>
        public bool IsNewButtonHeld(Buttons button, PlayerIndex? controllingPlayer,
                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                if (button == Buttons.RightThumbstickLeft)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Right.X <= -thumbStickDeadZone &&
                            LastGamePadStates[i].ThumbSticks.Right.X >= -thumbStickDeadZone);
                }
                else if (button == Buttons.RightThumbstickRight)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Right.X >= thumbStickDeadZone &&
                             LastGamePadStates[i].ThumbSticks.Right.X <= thumbStickDeadZone);
                }
                else if (button == Buttons.RightThumbstickUp)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Right.Y >= thumbStickDeadZone &&
                            LastGamePadStates[i].ThumbSticks.Right.Y <= thumbStickDeadZone);
                }
                else if (button == Buttons.RightThumbstickDown)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Right.Y <= -thumbStickDeadZone &&
                            LastGamePadStates[i].ThumbSticks.Right.Y >= -thumbStickDeadZone);
                }
                else if (button == Buttons.LeftThumbstickLeft)
                {
                    // True on every frame the left stick stays at or past -0.45, with no look at
                    // the previous frame.
                    return (CurrentGamePadStates[i].ThumbSticks.Left.X <= -thumbStickDeadZone);
                }
                else if (button == Buttons.LeftThumbstickRight)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Left.X >= thumbStickDeadZone);
                }
                else if (button == Buttons.LeftThumbstickUp)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Left.Y >= thumbStickDeadZone);
                }
                else if (button == Buttons.LeftThumbstickDown)
                {
                    return (CurrentGamePadStates[i].ThumbSticks.Left.Y <= -thumbStickDeadZone);
                }
                else
                {
                    // No previous-frame check: true for as long as the button is down.
                    return CurrentGamePadStates[i].IsButtonDown(button);
                }
            }
            else
            {
                // Accept input from any player.
                return (IsNewButtonHeld(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonHeld(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonHeld(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonHeld(button, PlayerIndex.Four, out playerIndex));
            }
        }


        /// <summary>
        /// Checks for a "menu select" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // Start also counts as select here, unlike IsTabMenuSelect. The first matching source
            // sets playerIndex.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }



        /// <summary>
        /// Checks for a "menu cancel" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // Escape, B or Back cancel. Escape also satisfies IsPauseGame, so one key press
            // answers true to both checks.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }
        /// <summary>
        /// Checks for a "tab menu select" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsTabMenuSelect(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // Start is not accepted here, unlike IsMenuSelect.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex);
                  
        }

        public bool IsGameEndMenuCancel(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // Accepts A and Start as well as the three cancel inputs, so any of these five counts.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }
        /// <summary>
        /// Checks for a "menu up" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            // playerIndex only satisfies the helpers' out parameter and is discarded.
            PlayerIndex playerIndex;
            // Keyboard, D-pad and left stick each fire once per press; holding does not repeat.
            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }


        /// <summary>
        /// Checks for a "menu down" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu left" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu right" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }
        /// <summary>
        /// Checks for a "menu left" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuLeftHeld(PlayerIndex? controllingPlayer)
        {
            // Reports true on every frame the D-pad or left stick stays pressed, so a caller
            // stepping a slider on each true moves it once per frame. The keyboard is not read
            // here.
            PlayerIndex playerIndex;
            return IsNewButtonHeld(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonHeld(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu right" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuRightHeld(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonHeld(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonHeld(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu up" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsTabMenuUp(PlayerIndex? controllingPlayer)
        {
            // Tab navigation reads only the right stick, separate from the keyboard, D-pad and
            // left stick used by the menu checks above.
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.RightThumbstickUp, controllingPlayer, out playerIndex);
            
        }


        /// <summary>
        /// Checks for a "menu down" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsTabMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.RightThumbstickDown, controllingPlayer, out playerIndex);
                  
        }

        /// <summary>
        /// Checks for a "menu right" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsTabMenuRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.RightThumbstickRight, controllingPlayer, out playerIndex);
                   
        }
        /// <summary>
        /// Checks for a "menu left" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsTabMenuLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.RightThumbstickLeft, controllingPlayer, out playerIndex);
                   
        }

        /// <summary>
        /// Checks for a "pause the game" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            // Escape and Start pause; Start also counts as select in IsMenuSelect.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }


        #endregion
    }
}
