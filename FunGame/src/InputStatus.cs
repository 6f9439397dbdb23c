/*
 * Holds one snapshot of a ship's control input: the movement mode, rotation and thrust amounts,
 * turret aim, and a set of button flags for firing, abilities, docking, targeting and repairs.
 * Because it is a struct, assigning it copies every field, so a change made to a copy never
 * reaches the original.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    public struct InputStatus
    {
        public MovementType CurrentMovementType;
        public float RotationMagnitude;
        public float TargetOrientation;
        public bool RotateToTarget;
        public float TurnMagnitude;
        public float TurretOrientation;
        public bool IsTurretFiring;
        public float PreviousOrientation;
        public float ThrustDirection;
        public float ThrustMagnitude;
        public float StickMagnitude;
        public bool CutEngines;
        public bool IsFiring;
        public bool LBAbility;
        public bool RBAbility;
        public bool Dock;
        public bool SensorToggle;
        public bool NextTarget;
        public bool PreviousTarget;
        public bool BrakeReverse;
        public bool RepairBase;
        public bool RepairTurret;
        /// <summary>
        /// Nullable, so this field can hold no player index at all.
        /// </summary>
        public PlayerIndex? gunnerIndex;
    }
}
