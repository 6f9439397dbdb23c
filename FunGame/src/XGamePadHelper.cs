/*
 * Turns one controller's per-frame GamePad state into the fields of CurrentStatus. Update reads
 * the pad and converts its sticks, triggers and buttons into named actions with input values. It
 * fires them through a ControlScheme whose ActionTriggered event the constructor wires to
 * UpdateInput, and UpdateInput writes the matching status fields. Buttons go through a
 * press/hold/release edge detector that keeps one WasReleased flag per control across frames.
 * Update also lets another pad claim the gunner role by pressing Start and then aim the turrets
 * with its left stick.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    public class XGamePadHelper
    {
        private Game game;
        private ControlScheme controlScheme;

        /// <summary>
        /// Written by UpdateInput during Update; each frame overwrites it field by field, and
        /// fields whose action is not triggered keep their old values.
        /// </summary>
        public InputStatus CurrentStatus;

        /// <summary>
        /// Each flag is true once its control has been seen released, so the next press is reported
        /// as Pressed exactly once. checkPressed clears the flag and checkHoldDown sets it again on
        /// release.
        /// </summary>
        private bool AWasReleased;
        private bool BWasReleased;
        private bool YWasReleased;
        private bool XWasReleased;
        private bool StartWasReleased;
        private bool BackWasReleased;
        private bool UpWasReleased;
        private bool DownWasReleased;
        private bool LeftWasReleased;
        private bool RightWasReleased;
        private bool LeftBumperWasReleased;
        private bool RightBumperWasReleased;
        private bool RightThumbWasReleased;
        private bool LeftThumbWasReleased;

        /// <summary>
        /// Start-button edge flags for gunner joining, one for each PlayerIndex.
        /// </summary>
        private bool Start1WasReleased;
        private bool Start2WasReleased;
        private bool Start3WasReleased;
        private bool Start4WasReleased;

        /// <summary>
        /// All flags start true, so a button already down on the first Update is reported as
        /// Pressed rather than Held; point-and-thrust is the starting movement type.
        /// </summary>
        public XGamePadHelper()
        {
            controlScheme = new ControlScheme();
            controlScheme.ActionTriggered += new ControlScheme.ActionTriggerDelegate(this.UpdateInput);

            CurrentStatus.CurrentMovementType = MovementType.PointAndThrust;
            AWasReleased = true;
            BWasReleased = true;
            YWasReleased = true;
            XWasReleased = true;
            StartWasReleased = true;
            BackWasReleased = true;
            UpWasReleased = true;
            DownWasReleased = true;
            LeftWasReleased = true;
            RightWasReleased = true;
            LeftBumperWasReleased = true;
            RightBumperWasReleased = true;
            LeftThumbWasReleased = true;
            RightThumbWasReleased = true;

            Start1WasReleased = true;
            Start2WasReleased = true;
            Start3WasReleased = true;
            Start4WasReleased = true;

        }

        /// <summary>
        /// Clearing the face-button flags makes a press that is still held report Held rather than
        /// Pressed, so A, B, X and Y must be released before they fire again. Example: with A down,
        /// checkPressed returns false and checkHoldDown returns true; once A is up, checkHoldDown
        /// sets the flag back and the next press counts.
        /// </summary>
        public void RegainInput()
        {
            AWasReleased = false;
            BWasReleased = false;
            YWasReleased = false;
            XWasReleased = false;
        }


        /// <summary>
        /// Handles one action per call; the checks are separate ifs on the action string, and an
        /// unmatched name changes nothing.
        /// </summary>
        public void UpdateInput(ActionTriggerArgs _in)
        {
            if (_in.Action == "Thrust")
            {
                // In point-and-thrust the left trigger only sets CutEngines, once it is above
                // 0.05. In other modes its analog value replaces ThrustMagnitude, overwriting the
                // stick length that Movement stored earlier in the same Update.
                if (CurrentStatus.CurrentMovementType == MovementType.PointAndThrust)
                {
                    CurrentStatus.CutEngines = _in.InputValueType.AnalogValue > 0.05f;
                }
                else
                {
                    CurrentStatus.ThrustMagnitude = _in.InputValueType.AnalogValue;
                }
            }

            if (_in.Action == "Fire")
            {
                var inputvalues = _in.InputValueType;
                // Only a Held trigger type counts as firing; Pressed and Released both clear
                // IsFiring.
                if (inputvalues.ButtonTriggerType == InputTriggerType.Held)
                {
                    CurrentStatus.IsFiring = true;
                }
                else
                {
                    CurrentStatus.IsFiring = false;
                }

            }

            if (_in.Action == "BrakeReverse")
            {
                var inputvalues = _in.InputValueType;
                CurrentStatus.BrakeReverse = inputvalues.ButtonTriggerType == InputTriggerType.Held;
            }

            // Like LBAbility, TargetNearest, Dock, RepairBase, RepairTurret, NextTarget and
            // PreviousTarget, this sets its flag only on Pressed. The edge detector reports Held
            // or Released on the following frames, so the flag is true for one frame per press.
            if (_in.Action == "RBAbility")
            {
                var inputvalues = _in.InputValueType;
                if (inputvalues.ButtonTriggerType == InputTriggerType.Pressed)
                {
                    CurrentStatus.RBAbility = true;
                }
                else
                {
                    CurrentStatus.RBAbility = false;

                }
            }

            if (_in.Action == "LBAbility")
            {
                var inputvalues = _in.InputValueType;
                if (inputvalues.ButtonTriggerType == InputTriggerType.Pressed)
                {
                    CurrentStatus.LBAbility = true;
                }
                else
                {
                    CurrentStatus.LBAbility = false;

                }
            }

            if (_in.Action == "TargetNearest")
            {
                var inputvalues = _in.InputValueType;
                if (inputvalues.ButtonTriggerType == InputTriggerType.Pressed)
                {
                    CurrentStatus.SensorToggle = true;
                }
                else
                {
                    CurrentStatus.SensorToggle = false;

                }
            }

            if (_in.Action == "Dock")
            {
                var inputvalues = _in.InputValueType;
                if (inputvalues.ButtonTriggerType == InputTriggerType.Pressed)
                {
                    CurrentStatus.Dock = true;
                }
                else
                {
                    CurrentStatus.Dock = false;

                }
            }

            if (_in.Action == "ShootTurrets")
            {
                var inputvalues = _in.InputValueType;
                var turretDir = inputvalues.StickValaue;
                // Dead zone of 0.2 on either axis. Y is negated because thumbstick Y grows upward
                // while screen Y grows downward, so (0, 1) becomes (0, -1) before the angle is
                // taken.
                if (Math.Abs(turretDir.X) > 0.2f || Math.Abs(turretDir.Y) > 0.2f)
                {
                    CurrentStatus.IsTurretFiring = true;
                    var newTurretDir = new Vector2(turretDir.X, -turretDir.Y);
                    CurrentStatus.TurretOrientation = (float)AngleHelper.GetAngle(newTurretDir);
                }
                else
                {
                    // Inside the dead zone the last aimed angle is restored, so the turret keeps
                    // its heading instead of taking the angle of a near-zero vector.
                    CurrentStatus.TurretOrientation = CurrentStatus.PreviousOrientation;
                    CurrentStatus.IsTurretFiring = false;
                }
                // Saved on every call, so the next dead-zone call has an angle to fall back on;
                // the second ShootTurrets call in Update sees the value left by the first.
                CurrentStatus.PreviousOrientation = CurrentStatus.TurretOrientation;
            }

            if (_in.Action == "Movement")
            {
                var inputvalues = _in.InputValueType;
                var direction = inputvalues.StickValaue;
                if (CurrentStatus.CurrentMovementType == MovementType.PointAndThrust || CurrentStatus.CurrentMovementType == MovementType.Independent)
                {
                    // Asymmetric dead zone of 0.1 on X and 0.2 on Y. Example: (0.15, 0) rotates,
                    // while (0, 0.15) does not.
                    if ((Math.Abs(direction.X) > 0.1f) || (Math.Abs(direction.Y) > 0.2f))
                    {
                        CurrentStatus.RotateToTarget = true;
                    }
                    else
                    {
                        CurrentStatus.RotateToTarget = false;
                    }
                    // Orientation is updated even inside the dead zone; RotateToTarget is the only
                    // signal here that separates a real push from a resting stick.
                    var newDir = new Vector2(direction.X, -direction.Y);
                    CurrentStatus.TargetOrientation = (float)AngleHelper.GetAngle(newDir);
                    if (CurrentStatus.CurrentMovementType == MovementType.PointAndThrust)
                    {
                        CurrentStatus.ThrustDirection = (float)AngleHelper.GetAngle(newDir);
                    }
                    // No dead zone is applied to the magnitude. Example: (0.6, 0.8) gives 1.0, and
                    // a resting (0.05, 0.1) still gives about 0.11.
                    CurrentStatus.ThrustMagnitude = direction.Length();
                    CurrentStatus.StickMagnitude = direction.Length();
                }
                else
                {
                    // Other movement types turn by the stick's X value. Inside the dead zone only
                    // RotateToTarget is cleared, and RotationMagnitude keeps its last value.
                    if ((Math.Abs(direction.X) > 0.1f) || (Math.Abs(direction.Y) > 0.2f))
                    {
                        CurrentStatus.RotateToTarget = true;
                        CurrentStatus.RotationMagnitude = direction.X;
                    }
                    else
                    {
                        CurrentStatus.RotateToTarget = false;
                    }
                }

            }

            if (_in.Action == "RepairBase")
            {
                var inputvalues = _in.InputValueType;
                if (inputvalues.ButtonTriggerType == InputTriggerType.Pressed)
                {
                    CurrentStatus.RepairBase = true;
                }
                else
                {
                    CurrentStatus.RepairBase = false;

                }
            }

            if (_in.Action == "RepairTurret")
            {
                var inputvalues = _in.InputValueType;
                if (inputvalues.ButtonTriggerType == InputTriggerType.Pressed)
                {
                    CurrentStatus.RepairTurret = true;
                }
                else
                {
                    CurrentStatus.RepairTurret = false;
                }
            }


            if (_in.Action == "NextTarget")
            {
                var inputvalues = _in.InputValueType;
                if (inputvalues.ButtonTriggerType == InputTriggerType.Pressed)
                {
                    CurrentStatus.NextTarget = true;
                }
                else
                {
                    CurrentStatus.NextTarget = false;
                }
            }

            if (_in.Action == "PreviousTarget")
            {
                var inputvalues = _in.InputValueType;
                if (inputvalues.ButtonTriggerType == InputTriggerType.Pressed)
                {
                    CurrentStatus.PreviousTarget = true;
                }
                else
                {
                    CurrentStatus.PreviousTarget = false;
                }
            }
        }

        /// <summary>
        /// The owner pad's state from the latest Update.
        /// </summary>
        public GamePadState State
        {
            get { return state; }
        }


        /// <summary>
        /// Trace over frames, starting with the flag true: button down gives Pressed and clears the
        /// flag; still down gives Held; up sets the flag back and gives Released. While the game is
        /// inactive both checks return false without touching the flag, so the result is Released.
        /// </summary>
        private InputTriggerType checkTriggerType(ButtonState buttonState, ref bool controlWasReleased)
        {
            if (checkPressed(buttonState, ref controlWasReleased))
            {
                return InputTriggerType.Pressed;
            }
            else if (checkHoldDown(buttonState, ref controlWasReleased))
            {
                return InputTriggerType.Held;
            }

            return InputTriggerType.Released;
        }


        private bool checkPressed(ButtonState buttonState, ref bool controlWasReleased)
        {
            return checkPressed(buttonState == ButtonState.Pressed, ref controlWasReleased);
        }
        private bool checkPressed(float triggerState, ref bool controlWasReleased)
        {
            return checkPressed(triggerState > 0, ref controlWasReleased);
        }
        private bool checkPressed(bool pressed, ref bool controlWasReleased)
        {
            // A press counts only if the control was released before. The flag is cleared only
            // while the game is active, so a press made while inactive is not consumed.
            bool toReturn = controlWasReleased ? pressed : false;
            if (game.IsActive)
            {
                if (toReturn)
                {
                    controlWasReleased = false;
                }
            }
            else
            {
                return false;
            }
            return toReturn;
        }
        private bool checkHoldDown(ButtonState buttonState, ref bool controlWasReleased)
        {
            return checkHoldDown(buttonState == ButtonState.Pressed, ref controlWasReleased);
        }
        /// <summary>
        /// Follows the level rather than the edge. For controls that go through checkTriggerType,
        /// this is where the flag becomes true again, on a frame where the button is up and the
        /// game is active.
        /// </summary>
        private bool checkHoldDown(bool pressed, ref bool controlWasReleased)
        {
            bool toReturn = pressed;
            if (game.IsActive)
            {
                if (toReturn)
                {
                    controlWasReleased = false;
                }
                else
                {
                    controlWasReleased = true;
                }
            }
            else
            {
                return false;
            }
            return toReturn;
        }

        private GamePadState state;

        /// <summary>
        /// Call once per frame with the owning pad's index. game must be stored here before any
        /// checkPressed or checkHoldDown call, because both read game.IsActive.
        /// </summary>
        public void Update(Game game, PlayerIndex playerIndex)
        {
            state = GamePad.GetState(playerIndex);
            this.game = game;

            // A pad cannot be its own gunner, so if the owner's index was recorded the role is
            // dropped.
            if (CurrentStatus.gunnerIndex.HasValue && CurrentStatus.gunnerIndex.Value == playerIndex)
            {
                CurrentStatus.gunnerIndex = null;
            }
            // The owner's right stick aims first; the gunner's stick is used further down only if
            // this call leaves IsTurretFiring false.
            controlScheme.TriggerAction("ShootTurrets", new InputValues(state.ThumbSticks.Right), TimeSpan.Zero);

            // The four blocks poll the other pads in order One to Four. Once a gunner is set the
            // remaining blocks are skipped, so the first pad in that order to press Start wins.
            // The local state here shadows the field, and the field still holds the owner's pad
            // for the actions below.
            if (playerIndex != PlayerIndex.One && !CurrentStatus.gunnerIndex.HasValue)
            {
                GamePadState state = GamePad.GetState(PlayerIndex.One);
                if (state.Buttons.Start == ButtonState.Released)
                {
                    Start1WasReleased = true;
                }
                if ((checkPressed(state.Buttons.Start, ref Start1WasReleased)))
                {
                    CurrentStatus.gunnerIndex = PlayerIndex.One;
                }
            }
            if (playerIndex != PlayerIndex.Two && !CurrentStatus.gunnerIndex.HasValue)
            {
                GamePadState state = GamePad.GetState(PlayerIndex.Two);
                if (state.Buttons.Start == ButtonState.Released)
                {
                    Start2WasReleased = true;
                }
                if ((checkPressed(state.Buttons.Start, ref Start2WasReleased)))
                {
                    CurrentStatus.gunnerIndex = PlayerIndex.Two;
                }
            }
            if (playerIndex != PlayerIndex.Three && !CurrentStatus.gunnerIndex.HasValue)
            {
                GamePadState state = GamePad.GetState(PlayerIndex.Three);
                if (state.Buttons.Start == ButtonState.Released)
                {
                    Start3WasReleased = true;
                }
                if ((checkPressed(state.Buttons.Start, ref Start3WasReleased)))
                {
                    CurrentStatus.gunnerIndex = PlayerIndex.Three;
                }
            }
            if (playerIndex != PlayerIndex.Four && !CurrentStatus.gunnerIndex.HasValue)
            {
                GamePadState state = GamePad.GetState(PlayerIndex.Four);
                // Pad Four checks for the press before resetting its flag. A released Start and a
                // press never share a frame, so the outcome matches the other blocks.
                if ((checkPressed(state.Buttons.Start, ref Start4WasReleased)))
                {
                    CurrentStatus.gunnerIndex = PlayerIndex.Four;
                }
                if (state.Buttons.Start == ButtonState.Released)
                {
                    Start4WasReleased = true;
                }
            }

            // Gunner aiming runs only while the owner's right stick is in its dead zone and the
            // gunner's pad is connected. The gunner's left stick then overwrites TurretOrientation
            // and IsTurretFiring.
            if (!CurrentStatus.IsTurretFiring)
            {
                if (CurrentStatus.gunnerIndex.HasValue)
                {
                    var gunners = GamePad.GetState(CurrentStatus.gunnerIndex.Value);
                    if (gunners.IsConnected)
                    {
                        controlScheme.TriggerAction("ShootTurrets", new InputValues(gunners.ThumbSticks.Left), TimeSpan.Zero);
                    }
                }
            }

            // These read the field state, which is the owner's pad. Movement must stay ahead of
            // Thrust so that, outside point-and-thrust, the trigger value is the one left in
            // ThrustMagnitude.
            controlScheme.TriggerAction("Movement", new InputValues(state.ThumbSticks.Left), TimeSpan.Zero);
            controlScheme.TriggerAction("Fire", new InputValues(state.Triggers.Right), TimeSpan.Zero);
            controlScheme.TriggerAction("Thrust", new InputValues(state.Triggers.Left), TimeSpan.Zero);

            // Each button passes its own flag by ref; if two buttons shared a flag, a press of one
            // would be read as a hold of the other.
            controlScheme.TriggerAction("TargetNearest", new InputValues(checkTriggerType(state.Buttons.A, ref AWasReleased)), TimeSpan.Zero);
            controlScheme.TriggerAction("RepairBase", new InputValues(checkTriggerType(state.Buttons.X, ref XWasReleased)), TimeSpan.Zero);
            controlScheme.TriggerAction("Dock", new InputValues(checkTriggerType(state.Buttons.B, ref BWasReleased)), TimeSpan.Zero);
            controlScheme.TriggerAction("RepairTurret", new InputValues(checkTriggerType(state.Buttons.Y, ref YWasReleased)), TimeSpan.Zero);
            controlScheme.TriggerAction("LBAbility", new InputValues(checkTriggerType(state.Buttons.LeftShoulder, ref LeftBumperWasReleased)), TimeSpan.Zero);
            controlScheme.TriggerAction("RBAbility", new InputValues(checkTriggerType(state.Buttons.RightShoulder, ref RightBumperWasReleased)), TimeSpan.Zero);
            controlScheme.TriggerAction("NextTarget", new InputValues(checkTriggerType(state.DPad.Up, ref UpWasReleased)), TimeSpan.Zero);
            controlScheme.TriggerAction("PreviousTarget", new InputValues(checkTriggerType(state.DPad.Down, ref DownWasReleased)), TimeSpan.Zero);
        }
    }
}
