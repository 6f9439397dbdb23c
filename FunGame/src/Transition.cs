/*
 * Defines transitions for an enemy state machine: each one holds a target State and a Behavior
 * action, and subclasses decide when it fires. The base IsTriggered returns false, so a plain
 * Transition never fires. Each subclass overrides it to pass the enemy and scene to one query on
 * the protected conditions object and returns that result unchanged. TargetState and Action only
 * store and return their values; nothing here acts on them.
 */
using System;
using FunGame;

namespace FunGame
{
    /// <summary>
    /// A transition consists of :
    /// 1) a target state
    /// 2) an action to execute when transitioned to the new state
    /// 3) a series of conditions, which if true, triggers the transition to the new state.
    /// </summary>
    public class Transition
    {
        public State TargetState
        {
            get { return targetState; }
            set { targetState = value; }
        }
        public Behavior Action
        {
            get { return action; }
            set { action = value; }
        }


        /// <summary>
        /// Checks if the transition to the new state is triggered.
        /// </summary>
        /// <param name="enemy">The instance of the enemy being checked against</param>
        /// <param name="scene">The current scene/level</param>
        public virtual bool IsTriggered(Enemy enemy, Scene scene)
        {
            return false;
        }


        private State targetState;
        private Behavior action;
        /// <summary>
        /// Protected so that each subclass override can call its own query on it; every trigger
        /// result comes from this one object.
        /// </summary>
        protected Conditions conditions;
    }

    /// <summary>
    /// Fires when conditions reports that the enemy is facing its target in the given scene.
    /// </summary>
    public class IsFacingTargetTransition : Transition
    {
        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsFacingAtTarget(enemy, scene);
        }

    }

    /// <summary>
    /// Fires on IsTargetOutsideRange; IsInsideTargetRangeTransition below asks the same object the
    /// inside-range question.
    /// </summary>
    public class IsTargetOutsideRangeTransition : Transition
    {
        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsTargetOutsideRange(enemy, scene);
        }
    }

    /// <summary>
    /// This class and the next form a pair over the target's formation zone, asking conditions the
    /// outside and inside queries respectively.
    /// </summary>
    public class IsOutsideTargetFormationZone : Transition
    {
        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsOutsideTargetFormation(enemy, scene);
        }

    }

    public class IsInsideTargetFormationZone : Transition
    {
        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsInsideTargetFormation(enemy, scene);
        }

    }

    public class IsInsideTargetRangeTransition : Transition
    {

        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsInsideTargetRange(enemy, scene);
        }
    }

    /// <summary>
    /// This class and the next narrow the crowding check to other enemies or to friendlies;
    /// IsCrowdingTransition uses the combined IsCrowding query.
    /// </summary>
    public class IsCrowdingOtherEnemiesTransition : Transition
    {
        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsCrowdingOtherEnemies(enemy, scene);
        }
    }

    public class IsCrowdingFriendliesTransition : Transition
    {
        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsCrowdingFriendlies(enemy, scene);
        }
    }
    public class IsCrowdingTransition : Transition
    {

        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsCrowding(enemy, scene);
        }
    }
    /// <summary>
    /// This class and the next call two separate queries, IsNearTargetCollision and
    /// IsNearTargetTrueCollision, so the one the state needs must be chosen.
    /// </summary>
    public class IsNearTargetCollision : Transition
    {

        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsNearTargetCollision(enemy, scene);
        }
    }
    public class IsNearTargetTrueCollision : Transition
    {

        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsNearTargetTrueCollision(enemy, scene);
        }

    }

    /// <summary>
    /// Nothing is cached between calls: each IsTriggered call asks conditions again, so the result
    /// follows the current scene.
    /// </summary>
    public class IsOutsideTempTargetCollisionRadius : Transition
    {

        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsOutsideTempTargetCollisionRadius(enemy, scene);
        }

    }

    /// <summary>
    /// The true-collision counterpart of the radius check above; it likewise passes the enemy and
    /// scene straight through.
    /// </summary>
    public class IsOutsideTempTargetTrueCollisionRadius : Transition
    {

        public override bool IsTriggered(Enemy enemy, Scene scene)
        {
            return conditions.IsOutsideTempTargetTrueCollisionRadius(enemy, scene);
        }
    }
}
