using Microsoft.Xna.Framework;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// The steering behind each Behavior, built on Steering like PlayerBase.ArriveToCurrentTarget.
    /// </summary>
    public class EnemyActions
    {
        Conditions conditions = new Conditions();

        public void ArriveToCurrentTarget(Enemy enemy)
        {
            Ship ship = enemy.Ship;
            enemy.Arrived = Steering.PursueArriveSteering(ship, enemy.CurrentTarget.Ship);
            if (!enemy.Arrived) { Steering.GetFaceSteering(ship, (float)AngleHelper.GetAngle(ship.K.velocity)); }
        }

        /// <summary>
        /// Ships of 200000 weight or more escape: they warp out once they reach their target.
        /// </summary>
        public void TransportArriveToCurrentTarget(Enemy enemy, Scene scene)
        {
            ArriveToCurrentTarget(enemy);
            if (enemy.Arrived && !enemy.Ship.IsWarping) { enemy.Ship.BeginWarpOut(); }
        }

        /// <summary>
        /// Turns toward where the first gun's shots will meet the target and thrusts while the
        /// target lies within the thrust cone; Enemy.HandleShooting fires once it is in range and arc.
        /// </summary>
        public void AttackCurrentTarget(Enemy enemy)
        {
            Ship ship = enemy.Ship;
            WeaponAttributes gun = ship.FixedGuns[0].Attributes;
            Entity target = enemy.GetPursueEntity(enemy.CurrentTarget.Ship, gun.ProjectileSpeed, true);
            Steering.GetFaceSteering(ship, target);
            double cone = gun.ProjectileType == ProjectileType.ShockWave ? Constants.AI_THRUST_RADIUS_SHOCKWAVE : Constants.AI_THRUST_RADIUS;
            if (conditions.IsFacingTarget(ship, target, (float)cone)) { Steering.ApplyThrust(ship); }
        }

        public void FleeFromTempTarget(Enemy enemy)
        {
            Steering.FleeSteering(enemy.Ship, enemy.TempTarget.Ship);
            Steering.GetFaceSteering(enemy.Ship, (float)AngleHelper.GetAngle(enemy.Ship.K.velocity));
        }

        public void FleeFromTarget(Enemy enemy)
        {
            Steering.FleeSteering(enemy.Ship, enemy.CurrentTarget.Ship);
            Steering.GetFaceSteering(enemy.Ship, (float)AngleHelper.GetAngle(enemy.Ship.K.velocity));
        }

        public void ApplyBrake(Enemy enemy)
        {
            Steering.ApplyBrake(enemy.Ship);
        }

        public void ApplyThrust(Enemy enemy)
        {
            Steering.ApplyThrust(enemy.Ship);
        }

        /// <summary>
        /// Keeps pace with the target while facing it, so the guns stay on it.
        /// </summary>
        public void MatchSpeedsWithTargetEnemy(Enemy enemy)
        {
            MatchVelocity(enemy.Ship, enemy.CurrentTarget.Ship);
            Steering.GetFaceSteering(enemy.Ship, enemy.CurrentTarget.Ship);
        }

        /// <summary>
        /// Keeps pace with the leader and takes its heading.
        /// </summary>
        public void MatchSpeedsWithTargetFriend(Enemy enemy)
        {
            MatchVelocity(enemy.Ship, enemy.CurrentTarget.Ship);
            Steering.GetFaceSteering(enemy.Ship, enemy.CurrentTarget.Ship.K.orientation);
        }

        void MatchVelocity(Ship ship, Ship target)
        {
            Vector2 acc = target.K.velocity - ship.K.velocity;
            float maxAccel = ship.Attributes.Thrust / ship.Attributes.Weight;
            if (acc.Length() > maxAccel)
            {
                acc.Normalize();
                acc *= maxAccel;
            }
            ship.K.acceleration = acc;
        }

        public void DoNothing(Enemy enemy)
        {
        }

        /// <summary>
        /// Stations hold still and turn slowly in place.
        /// </summary>
        public void DoNothingRotate(Enemy enemy)
        {
            enemy.Ship.K.velocity = Vector2.Zero;
            enemy.Ship.CurrentSteering.angular = enemy.Ship.RotationSpeed;
        }
    }
}
