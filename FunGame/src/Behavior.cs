/*
 * Enemy behaviours as small objects: each subclass overrides ExecuteBehavior to pass the given
 * enemy to exactly one EnemyActions method, so callers can swap behaviours without knowing the
 * action. Each instance creates its own EnemyActions when constructed.
 */
namespace FunGame
{
    /// <summary>
    /// Base for enemy behaviours; the default ExecuteBehavior does nothing.
    /// </summary>
    public class Behavior
    {
        string name;
        /// <summary>
        /// Every subclass calls through enemyActions.
        /// </summary>
        protected EnemyActions enemyActions = new EnemyActions();

        /// <summary>
        /// The base body is empty, so a plain Behavior instance acts as a no-op when executed.
        /// </summary>
        public virtual void ExecuteBehavior(Enemy enemy)
        {
        }
    }

    // move stuff
    public class ArriveToCurrentTargetBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.ArriveToCurrentTarget(enemy); } }
    /// <summary>
    /// Each subclass maps one behaviour to one EnemyActions call with the same enemy.
    /// </summary>
    public class AttackCurrentTargetBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.AttackCurrentTarget(enemy); } }
    /// <summary>
    /// The two flee behaviours differ only in which EnemyActions method they call; choosing the
    /// target happens inside EnemyActions.
    /// </summary>
    public class FleeFromTempTargetBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.FleeFromTempTarget(enemy); } }
    public class FleeFromTargetBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.FleeFromTarget(enemy); } }
    public class ApplyBrakeBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.ApplyBrake(enemy); } }
    public class ApplyThrustBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.ApplyThrust(enemy); } }
    /// <summary>
    /// Speed matching is split into enemy and friend variants, each forwarding to its own
    /// EnemyActions method.
    /// </summary>
    public class MatchSpeedsWithTargetEnemyBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.MatchSpeedsWithTargetEnemy(enemy); } }
    public class MatchSpeedsWithTargetFriendBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.MatchSpeedsWithTargetFriend(enemy); } }

    // idle behaviors
    public class DoNothingBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.DoNothing(enemy); } }
    /// <summary>
    /// A rotating idle variant, kept separate from DoNothingBehavior.
    /// </summary>
    public class DoNothingRotateBehavior : Behavior { public override void ExecuteBehavior(Enemy enemy) { enemyActions.DoNothingRotate(enemy); } }
}
