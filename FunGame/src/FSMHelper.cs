/*
 * Builds the state machines the scene hands to Enemy, one loader per behavior set. Each loader
 * creates named States, gives each a Behavior action and its Transitions, then points each
 * Transition at its TargetState. The state passed to the FSM constructor becomes InitialState,
 * which Enemy.InitializeCurrentState reads. Every call builds new objects, so two FSMs never share
 * a State or Transition.
 */
using Microsoft.Xna.Framework;

namespace FunGame
{
    public static class FSMHelper
    {
        /// <summary>
        /// Capital ships go to the target, then match its speed once in range, and fall back when
        /// it leaves range. For example, crowding in matchSpeed leads to uncrowdFromMatchSpeed.
        /// Once outside the temp target's collision radius the ship returns to matchSpeed.
        /// </summary>
        public static FSM LoadCapitalShipAttackFSM(Scene scene)
        {
            State goToTarget = new State("GoToTarget");
            State matchSpeed = new State("MatchSpeed");

            State uncrowdFromMatchSpeed = new State("uncrowdFromMatchSpeed");
            State uncrowdFromGoToTarget = new State("uncrowdFromGoToTarget");

            // Each state gets its own transition instances. The two flee states hold separate
            // IsOutsideTempTargetCollisionRadius objects so each can return to a different state.
            Transition inTargetRange1 = new IsInsideTargetRangeTransition();
            Transition targetOutsideRange1 = new IsTargetOutsideRangeTransition();
            Transition crowding1 = new IsCrowdingTransition();
            Transition outsideTempTarget1 = new IsOutsideTempTargetCollisionRadius();
            Transition crowdingEnemies1 = new IsCrowdingOtherEnemiesTransition();
            Transition outsideTempTarget2 = new IsOutsideTempTargetCollisionRadius();

            goToTarget.AddTransition(inTargetRange1);
            goToTarget.AddTransition(crowdingEnemies1);
            goToTarget.Action = new ArriveToCurrentTargetBehavior();

            matchSpeed.AddTransition(targetOutsideRange1);
            matchSpeed.AddTransition(crowding1);
            matchSpeed.Action = new MatchSpeedsWithTargetEnemyBehavior();

            uncrowdFromMatchSpeed.AddTransition(outsideTempTarget1);
            uncrowdFromMatchSpeed.Action = new FleeFromTempTargetBehavior();

            uncrowdFromGoToTarget.AddTransition(outsideTempTarget2);
            uncrowdFromGoToTarget.Action = new FleeFromTempTargetBehavior();

            // Targets are wired only after every state exists. Each flee state returns to the
            // state that sent it.
            inTargetRange1.TargetState = matchSpeed;
            targetOutsideRange1.TargetState = goToTarget;
            crowding1.TargetState = uncrowdFromMatchSpeed;
            outsideTempTarget1.TargetState = matchSpeed;
            crowdingEnemies1.TargetState = uncrowdFromGoToTarget;
            outsideTempTarget2.TargetState = goToTarget;
            

            FSM capitalShipAttack = new FSM(goToTarget);
            return capitalShipAttack;
        }

        /// <summary>
        /// Same approach and crowding wiring as the capital FSM, but in range the ship runs attack
        /// passes. A leaveCollision state also thrusts away when the ship gets near the target's
        /// collision area.
        /// </summary>
        public static FSM LoadFighterShipAttackFSM(Scene scene)
        {
            State goToTarget = new State("goToTarget");
            State attackRun = new State("attackRun");

            State uncrowdFromMatchSpeed = new State("uncrowdFromMatchSpeed");
            State uncrowdFromGoToTarget = new State("uncrowdFromGoToTarget");

            State leaveCollision = new State("leaveCollision");

            Transition inTargetRange = new IsInsideTargetRangeTransition();
            Transition targetOutsideRange = new IsTargetOutsideRangeTransition();
            Transition crowding = new IsCrowdingTransition();
            Transition outsideTempTarget = new IsOutsideTempTargetCollisionRadius();
            Transition crowdingEnemies = new IsCrowdingOtherEnemiesTransition();
            Transition outsideTempTarget2 = new IsOutsideTempTargetCollisionRadius();
            Transition isInsideCollision = new IsNearTargetCollision();
            // A separate instance, so that leaving the collision area returns to attackRun rather
            // than to goToTarget.
            Transition leaveCollisionDone = new IsOutsideTempTargetCollisionRadius();

            goToTarget.AddTransition(inTargetRange);
            goToTarget.AddTransition(crowdingEnemies);
            goToTarget.Action = new ArriveToCurrentTargetBehavior();

            attackRun.AddTransition(targetOutsideRange);
            attackRun.AddTransition(crowding);
            attackRun.AddTransition(isInsideCollision);
            attackRun.Action = new AttackCurrentTargetBehavior();

            uncrowdFromMatchSpeed.AddTransition(outsideTempTarget);
            uncrowdFromMatchSpeed.Action = new FleeFromTempTargetBehavior();

            uncrowdFromGoToTarget.AddTransition(outsideTempTarget2);
            uncrowdFromGoToTarget.Action = new FleeFromTempTargetBehavior();

            leaveCollision.AddTransition(leaveCollisionDone);
            leaveCollision.Action = new ApplyThrustBehavior();

            inTargetRange.TargetState = attackRun;
            targetOutsideRange.TargetState = goToTarget;
            crowding.TargetState = uncrowdFromMatchSpeed;
            outsideTempTarget.TargetState = attackRun;
            crowdingEnemies.TargetState = uncrowdFromGoToTarget;
            outsideTempTarget2.TargetState = goToTarget;
            isInsideCollision.TargetState = leaveCollision;
            // leaveCollision only exits through this transition. Enemy.ChangeTarget keeps the
            // running state when the target repeats, which lets this state finish.
            leaveCollisionDone.TargetState = attackRun;


            FSM fighterShipAttack = new FSM(goToTarget);
            return fighterShipAttack;
        }



        /// <summary>
        /// Used when a fighter's first fixed gun fires shockwaves. The wiring matches the fighter
        /// FSM, but the collision and exit checks use the True collision-radius transitions.
        /// </summary>
        public static FSM LoadFighterShipShockwaveAttackFSM(Scene scene)
        {
            State goToTarget = new State("goToTarget");
            State attackRun = new State("attackRun");

            State uncrowdFromMatchSpeed = new State("uncrowdFromMatchSpeed");
            State uncrowdFromGoToTarget = new State("uncrowdFromGoToTarget");

            State leaveCollision = new State("leaveCollision");

            Transition inTargetRange = new IsInsideTargetRangeTransition();
            Transition targetOutsideRange = new IsTargetOutsideRangeTransition();
            Transition crowding = new IsCrowdingTransition();
            Transition outsideTempTarget = new IsOutsideTempTargetTrueCollisionRadius();
            Transition crowdingEnemies = new IsCrowdingOtherEnemiesTransition();
            Transition outsideTempTarget2 = new IsOutsideTempTargetTrueCollisionRadius();
            Transition isInsideCollision = new IsNearTargetTrueCollision();
            Transition leaveCollisionDone = new IsOutsideTempTargetTrueCollisionRadius();

            goToTarget.AddTransition(inTargetRange);
            goToTarget.AddTransition(crowdingEnemies);
            goToTarget.Action = new ArriveToCurrentTargetBehavior();

            attackRun.AddTransition(targetOutsideRange);
            attackRun.AddTransition(crowding);
            attackRun.AddTransition(isInsideCollision);
            attackRun.Action = new AttackCurrentTargetBehavior();

            uncrowdFromMatchSpeed.AddTransition(outsideTempTarget);
            uncrowdFromMatchSpeed.Action = new FleeFromTempTargetBehavior();

            uncrowdFromGoToTarget.AddTransition(outsideTempTarget2);
            uncrowdFromGoToTarget.Action = new FleeFromTempTargetBehavior();

            leaveCollision.AddTransition(leaveCollisionDone);
            leaveCollision.Action = new ApplyThrustBehavior();

            inTargetRange.TargetState = attackRun;
            targetOutsideRange.TargetState = goToTarget;
            crowding.TargetState = uncrowdFromMatchSpeed;
            outsideTempTarget.TargetState = attackRun;
            crowdingEnemies.TargetState = uncrowdFromGoToTarget;
            outsideTempTarget2.TargetState = goToTarget;
            isInsideCollision.TargetState = leaveCollision;
            leaveCollisionDone.TargetState = attackRun;

            FSM fighterShipAttack = new FSM(goToTarget);
            return fighterShipAttack;
        }

        /// <summary>
        /// Followers fly to the friendly ship they target and hold its speed inside the formation
        /// zone. They return to goToTarget when they drift outside it, and crowding detours return
        /// to the state they left.
        /// </summary>
        public static FSM LoadFormationFSM(Scene scene)
        {
            State goToTarget = new State("GoToTarget");
            State matchSpeed = new State("MatchSpeed");

            State uncrowdFromMatchSpeed = new State("uncrowdFromMatchSpeed");
            State uncrowdFromGoToTarget = new State("uncrowdFromGoToTarget");

            Transition inFormationZone = new IsInsideTargetFormationZone();
            Transition outsideFormationZone = new IsOutsideTargetFormationZone();
            Transition crowding = new IsCrowdingTransition();
            Transition outsideTempTarget = new IsOutsideTempTargetCollisionRadius();
            Transition crowdingEnemies = new IsCrowdingOtherEnemiesTransition();
            Transition outsideTempTarget2 = new IsOutsideTempTargetCollisionRadius();

            goToTarget.AddTransition(inFormationZone);
            goToTarget.AddTransition(crowdingEnemies);
            goToTarget.Action = new ArriveToCurrentTargetBehavior();

            matchSpeed.AddTransition(outsideFormationZone);
            matchSpeed.AddTransition(crowding);
            // Matches a friendly target's speed, unlike the enemy-matching behavior the capital
            // attack FSM uses.
            matchSpeed.Action = new MatchSpeedsWithTargetFriendBehavior();

            uncrowdFromMatchSpeed.AddTransition(outsideTempTarget);
            uncrowdFromMatchSpeed.Action = new FleeFromTempTargetBehavior();

            uncrowdFromGoToTarget.AddTransition(outsideTempTarget2);
            uncrowdFromGoToTarget.Action = new FleeFromTempTargetBehavior();

            inFormationZone.TargetState = matchSpeed;
            outsideFormationZone.TargetState = goToTarget;
            crowding.TargetState = uncrowdFromMatchSpeed;
            outsideTempTarget.TargetState = matchSpeed;
            crowdingEnemies.TargetState = uncrowdFromGoToTarget;
            outsideTempTarget2.TargetState = goToTarget;

            FSM formation = new FSM(goToTarget);
            return formation;
        }


        /// <summary>
        /// A single state with no transitions, so a station never leaves DoNothing.
        /// </summary>
        public static FSM LoadStationFSM(Scene scene)
        {
 
            Behavior station = new DoNothingRotateBehavior();
            State doNothing = new State("DoNothing");
            doNothing.Action = station;
            FSM stationFSM = new FSM(doNothing);
            return stationFSM;
        }
    }
}
