/*
 * Steering helpers that move ships and projectiles by reading and writing their kinematic state in
 * K (position, velocity, orientation, rotation, acceleration). Ship methods return at once for a
 * disabled ship. Each method either writes K directly or builds a StaticSteering for the ship's
 * CurrentSteering. The face methods turn a direction into an EntityStruct orientation and pass it
 * to an align method, which decides the turn rate from the remaining angle. The pursue methods aim
 * at where the target will be, using its velocity and an estimated travel time.
 */
using Microsoft.Xna.Framework;
using System;
using FunGame;

namespace FunGame
{
    /// <summary>
    /// A light target for the align methods; the face methods set only Orientation and leave
    /// Position at zero.
    /// </summary>
    public struct EntityStruct {
        Vector2 position;
        float orientation;

        public Vector2 Position {
            get { return position; }
            set { position = value; }
        }

        public float Orientation {
            get { return orientation; }
            set { orientation = value; }
        }

        public EntityStruct (Vector2 position, float orientation) {
            this.position = position;
            this.orientation = orientation;
        }
    }

    public static class Steering {

        /// <summary>
        /// Sets a desired velocity pointing away from the entity at full Speed, then uses the
        /// change from the current velocity as the capped acceleration.
        /// </summary>
        public static void FleeSteering (Ship ship, Entity entity) {
            if (ship.Disabled) return;

            Vector2 difference = ship.K.position - entity.K.position;
            // When both positions match, the ship flees along its own facing so a zero vector is
            // never normalized.
            if (difference == Vector2.Zero) difference = AngleHelper.ToVector(ship.K.orientation);
            Vector2 linear = difference;
            linear.Normalize();
            linear = linear * ship.Speed;
            linear = linear - ship.K.velocity;

            // Acceleration is limited to thrust divided by weight, e.g. thrust 500 and weight 100
            // give 5.
            float maxAccel = ship.Attributes.Thrust / ship.Attributes.Weight;
            if (linear.Length() > maxAccel) {
                linear.Normalize();
                linear = linear * maxAccel;
            }

            ship.K.acceleration = linear;
        }

        /// <summary>
        /// Returns true only on the frame it arrives; otherwise it writes a capped acceleration and
        /// returns false.
        /// </summary>
        public static bool PursueArriveSteering(Ship ship, Entity entity) {
            if (ship.Disabled) return false;
            Vector2 position = entity.K.position - ship.K.position;
            float distance = position.Length();
            // Estimates the time to reach the target at full speed, then aims where the target
            // will be after that time.
            float time = distance / ship.Speed;

            Vector2 seekPosition = entity.K.position;
            seekPosition += entity.K.velocity * time;

            position = seekPosition - ship.K.position;

            distance = position.Length();
            // Within 100 units of the predicted point, all movement and rotation stop and the
            // method reports arrival.
            if (distance < 100) {
                ship.K.velocity = new Vector2(0, 0);
                ship.K.acceleration = new Vector2(0, 0);
                ship.K.rotation = 0;
                return true;
            }

            float targetSpeed = ship.Speed;
            // Inside 400 units, speed drops linearly with distance, e.g. half speed at 200 units.
            if (distance < 400) {
                targetSpeed = ship.Speed * distance / 400;
            }

            Vector2 linear = position;
            linear.Normalize();
            linear = linear * targetSpeed;
            // Steering is the gap between desired and current velocity, so a ship already moving
            // correctly gets no extra push.
            linear = linear - ship.K.velocity;

            // The same thrust-over-weight cap as FleeSteering.
            float thrust = ship.Attributes.Thrust / ship.Attributes.Weight;
            if (linear.Length() > thrust) {
                linear.Normalize();
                linear = linear * thrust;
            }
            ship.K.acceleration = linear;
            return false;
        }

        /// <summary>
        /// With thrust 500 and weight 100 the step is 5 per call: velocity (12, 0) becomes (7, 0),
        /// then (2, 0), whose length is at most 5, so it becomes zero. An axis at 0 has Sign 0 and
        /// is left alone.
        /// </summary>
        public static void ApplyBrake (Ship ship) {
            if (ship.Disabled) return;
            float originalXVelocity = ship.K.velocity.X;
            float originalYVelocity = ship.K.velocity.Y;

            // Each axis is slowed by one step toward zero; the check below zeroes velocity rather
            // than let a step overshoot the sign.
            ship.K.velocity.X -= ship.Attributes.Thrust / ship.Attributes.Weight * Math.Sign(originalXVelocity);
            ship.K.velocity.Y -= ship.Attributes.Thrust / ship.Attributes.Weight * Math.Sign(originalYVelocity);

            if (ship.K.velocity.Length() <= ship.Attributes.Thrust / ship.Attributes.Weight)
                ship.K.velocity = Vector2.Zero;
        }

        /// <summary>
        /// Writes only the linear part of CurrentSteering along the current facing, e.g.
        /// orientation 0 gives (ThrustRatio, 0); the angular part is kept.
        /// </summary>
        public static void ApplyThrust(Ship ship) {
            if (ship.Disabled) return;

            Vector2 acceleration = new Vector2(ship.ThrustRatio * (float)Math.Cos(ship.K.orientation), ship.ThrustRatio * (float)Math.Sin(ship.K.orientation) );
            ship.CurrentSteering.linear = acceleration;

        }

        /// <summary>
        /// Same as ApplyThrust, but scaled by thrustStrength, e.g. 0.5 for half thrust.
        /// </summary>
        public static void ApplyThrust (Ship ship, float thrustStrength) {
            if (ship.Disabled) return;
            Vector2 acceleration = new Vector2(thrustStrength * ship.ThrustRatio * (float)Math.Cos(ship.K.orientation), thrustStrength * ship.ThrustRatio * (float)Math.Sin(ship.K.orientation));
            ship.CurrentSteering.linear = acceleration;
        }

        /// <summary>
        /// Turns to a fixed world angle by wrapping it in an EntityStruct for GetAlignSteering.
        /// </summary>
        public static void GetFaceSteering(Ship character, float angle) {
            if (character.Disabled) return;

            EntityStruct target = new EntityStruct();
            target.Orientation = angle;

            GetAlignSteering(character, target);
        }

        /// <summary>
        /// Turns the ship toward the target's current position.
        /// </summary>
        public static void GetFaceSteering(Ship character, Entity target) {
            if (character.Disabled) return;

            Vector2 direction = new Vector2();
            direction = target.K.position;
            direction -= character.K.position;

            // With no direction toward the target, no facing can be computed, so turning just
            // stops.
            if (direction.LengthSquared() == 0) {
                character.K.rotation = 0;
                return;
            }

            EntityStruct targetStruct = new EntityStruct();
            targetStruct.Orientation = (float)AngleHelper.GetAngle(direction);

            GetAlignSteering(character, targetStruct);
        }

        /// <summary>
        /// Projectiles have no Disabled check; a target at the same position leaves steering
        /// unchanged.
        /// </summary>
        public static void GetSeekerSteering(Projectile projectile, Entity target) {
            Vector2 direction = new Vector2();
            direction = target.K.position;
            direction -= projectile.K.position;

            if (direction.Length() == 0)
                return;
            
            EntityStruct targetStruct = new EntityStruct();
            targetStruct.Orientation = 
                (float)AngleHelper.GetAngle(direction);

            // The current thrust size is read here and reapplied after the turn, so the projectile
            // turns without changing how hard it pushes.
            float speed = projectile.K.velocity.Length();
            float thrust = projectile.K.acceleration.Length();

            // The align call sets K.rotation; the acceleration is then rebuilt along K.orientation
            // with the magnitude read before the call.
            GetProjectileAlignSteering(projectile, targetStruct);
            projectile.K.acceleration = new Vector2(thrust * (float)Math.Cos(projectile.K.orientation),
                                                    thrust * (float)Math.Sin(projectile.K.orientation));
        }

        /// <summary>
        /// The remaining angle subtracts both orientation and current spin, so the turn counts what
        /// this frame's rotation will already cover.
        /// </summary>
        public static void GetAlignSteering(Ship character, EntityStruct target) {
            if (character.Disabled) return;

            float rotation = target.Orientation - character.K.rotation - character.K.orientation;
            rotation = (float)AngleHelper.ClampAngle(rotation);
            int sign = 0;
            if (rotation != 0)
                sign = rotation > 0 ? 1 : -1;

            float rotationSize = Math.Abs(rotation);

            // If already within .01 rad, adjusted by current spin, rotation stops; beyond .31 rad
            // the turn is at full speed, and in between it scales down proportionally.
            if (rotationSize < .01 - character.K.rotation * sign) {
                character.K.rotation = 0;
                return;
            }

            float targetRotationSpeed;

            if (rotationSize > .31 - character.K.rotation * sign) {
                targetRotationSpeed = character.RotationSpeed;
                if (rotation < 0)
                    targetRotationSpeed = -targetRotationSpeed;
            } else {
                targetRotationSpeed = character.RotationSpeed * rotationSize / .31f;
                if (rotation < 0)
                    targetRotationSpeed = -targetRotationSpeed;
            }

            // CurrentSteering is replaced whole with zero linear, so any thrust set earlier this
            // frame is lost; ApplyThrust has to run after this to keep it.
            StaticSteering steering = new StaticSteering();
            steering.angular = targetRotationSpeed;
            steering.linear = Vector2.Zero;

            character.CurrentSteering = steering;
        }

        /// <summary>
        /// Unlike the ship version, the max rate is a fixed .1 rad and the result is written
        /// straight into K.rotation, e.g. 0.155 rad remaining gives .05.
        /// </summary>
        public static void GetProjectileAlignSteering(Projectile character, EntityStruct target) {
            float rotation = target.Orientation - character.K.rotation - character.K.orientation;
            rotation = (float)AngleHelper.ClampAngle(rotation);
            float rotationSpeed = .1f;

            float rotationSize = Math.Abs(rotation);

            if (rotationSize < .01 - character.K.rotation * rotation / Math.Abs(rotation)) {
                character.K.rotation = 0;
            }

            float targetRotationSpeed;

            if (rotationSize > .31 - character.K.rotation * rotation / Math.Abs(rotation)) {
                targetRotationSpeed = rotationSpeed;
                if (rotation < 0)
                    targetRotationSpeed = -targetRotationSpeed;
            } else {
                targetRotationSpeed = rotationSpeed * rotationSize / .31f;
                if (rotation < 0)
                    targetRotationSpeed = -targetRotationSpeed;
            }

            character.K.rotation = targetRotationSpeed;
        }

        /// <summary>
        /// Used for ships driven by packet data: the caller applies the returned steering, and
        /// orientTargetHit is shared state the caller keeps between calls. There is no Disabled
        /// check, and the top speed comes from Attributes.RotationalSpeed.
        /// </summary>
        public static StaticSteering GetAlignPacketSteering(Ship character, float packetOrientation, float packetRotation, ref bool orientTargetHit) {
            StaticSteering steering = new StaticSteering();

            float rotation = packetOrientation - character.K.rotation - character.K.orientation;
            rotation = (float)AngleHelper.ClampAngle(rotation);
            float rotationSize = Math.Abs(rotation);

            // Once the target orientation is reached, orientTargetHit stays set and the rotation
            // from the packet is used from then on.
            if (rotationSize < .01 - character.K.rotation * rotation / Math.Abs(rotation) || orientTargetHit) {
                orientTargetHit = true;
                character.K.rotation = packetRotation;
                return new StaticSteering();
            }

            float targetRotationSpeed;

            if (rotationSize > .31 - character.K.rotation * rotation / Math.Abs(rotation)) {
                targetRotationSpeed = character.Attributes.RotationalSpeed;
                if (rotation < 0)
                    targetRotationSpeed = -targetRotationSpeed;
            } else {
                targetRotationSpeed = character.Attributes.RotationalSpeed * rotationSize / .31f;
                if (rotation < 0)
                    targetRotationSpeed = -targetRotationSpeed;
            }

            // Before the target is hit, only angular steering is returned; linear is zero.
            steering.angular = targetRotationSpeed;
            steering.linear = new Vector2(0, 0);
            return steering;
        }

        /// <summary>
        /// Estimates time to reach the entity as distance over current speed plus a term for
        /// acceleration. For a body starting at rest with acceleration a, sqrt(2d/a) is the time to
        /// cover d and .5 * a * that time is its average speed. Example: d 800, a 4 gives sqrt(400)
        /// = 20 and a term of 40; with speed 60 the time is 800 / 100 = 8.
        /// </summary>
        public static bool ProjectilePursueSteering(Projectile projectile, Entity entity, float accel) {
            Vector2 position = entity.K.position - projectile.K.position;
            float distance = position.Length();
            float distanceTraveledAccel = 0;
            // With zero or negative accel the term stays 0 and only current speed is used.
            if (accel > 0)
                distanceTraveledAccel = .5f * accel * (float)Math.Sqrt(2 * distance / accel);
            float time = distance / (projectile.K.velocity.Length() + distanceTraveledAccel);
            Vector2 seekPosition = entity.K.position;
            seekPosition += entity.K.velocity * time;

            position = seekPosition - projectile.K.position;

            distance = position.Length();

            float targetSpeed = projectile.Speed;

            Vector2 linear = position;
            linear.Normalize();
            linear = linear * targetSpeed;
            linear = linear - projectile.K.velocity;

            // The accel argument is the most the velocity can be steered per call.
            float thrust = accel;

            if (linear.Length() > thrust) {
                linear.Normalize();
                linear = linear * thrust;
            }
            projectile.K.acceleration = linear;
            // Projectile speed never exceeds its Speed value; the direction is kept.
            if (projectile.K.velocity.Length() > targetSpeed) {
                projectile.K.velocity.Normalize();
                projectile.K.velocity = projectile.K.velocity * targetSpeed;
            }
            return false;
        }
    }
}
