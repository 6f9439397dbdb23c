/*
 * Tests spawn timing and one fighter decision step without content files or a graphics device.
 * FormationContent answers every load with the same formation. Ship builds a minimal armed ship,
 * so the fighter state machine, its steering actions and shooting can run against a scene made
 * without its constructor.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    public class EnemyAiTests
    {
        class FormationContent : ContentManager
        {
            public FormationContent() : base(new GameServiceContainer()) { }
            /// <summary>
            /// Whatever T and name are asked for, this returns a FormationData with value 10, so
            /// every formation the spawner loads carries that value.
            /// </summary>
            public override T Load<T>(string assetName) { return (T)(object)new FormationData { FormationValue = 10 }; }
        }

        [Fact]
        public void FormationComesDueAfterStartTimePlusItsValue()
        {
            EnemySpawner spawner = new EnemySpawner(5000);
            spawner.LoadContent(new FormationContent(), GameMode.Survival);
            float radius;
            // With a start time of 5000, an update at 14999 yields no formation and one at 15000
            // does: a gap of 10000 for a formation value of 10.
            spawner.Update(14999);
            Assert.Null(spawner.GetRandomFormation(out radius));
            spawner.Update(15000);
            Assert.Equal("Formations/RandomGunboats", spawner.GetPracticeFormation(out radius, 1).Value.contentString);
            Assert.True(radius > 0);
        }

        static Ship Ship(Vector2 position, float orientation)
        {
            Ship ship = new Ship { Removable = false };
            // One fixed gun with a reach of 1000 keeps the target, 500 away, in range.
            ship.Attributes = new ShipAttributes { NumGuns = 1, CollisionRadius = 10, Thrust = 10, Weight = 1, RotationalSpeed = 0.1f };
            ship.FixedGuns[0].Attributes = new WeaponAttributes { TargetRange = 1000, ProjectileSpeed = 20 };
            ship.K.position = position;
            ship.K.orientation = orientation;
            return ship;
        }

        [Fact]
        public void FighterInRangeStartsAttackRunTurnsTowardTargetAndFires()
        {
            Ship target = Ship(new Vector2(500, 0), 0);
            Scene scene = (Scene)RuntimeHelpers.GetUninitializedObject(typeof(Scene));
            scene.FriendlyShips = new System.Collections.Generic.List<Ship> { target };
            // The enemy faces 0.05 rad, slightly off the target lying along +X, so turning toward
            // it needs a negative angular steer.
            Enemy enemy = new Enemy { Ship = Ship(Vector2.Zero, 0.05f) };
            enemy.Initialize(scene);
            enemy.CurrentTarget = new Target { Ship = target, TargetType = TargetType.Attack };
            FSM fsm = FSMHelper.LoadFighterShipAttackFSM(scene);
            enemy.CurrentState = fsm.InitialState;

            // One update moves the initial state to attackRun and fills enemy.Actions, which are
            // then run by hand before shooting is checked.
            fsm.Update(enemy, scene);
            Assert.Equal("attackRun", enemy.CurrentState.Name);
            foreach (Behavior action in enemy.Actions)
                action.ExecuteBehavior(enemy);
            Assert.True(enemy.Ship.CurrentSteering.angular < 0);
            enemy.HandleShooting();
            Assert.True(enemy.Ship.FixedGuns[0].IsFiring);
        }
    }
}
