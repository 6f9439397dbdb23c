using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace FunGame.Tests
{
    public class SceneTests
    {
        // As GameplayScreen builds it, on a game that never creates its graphics device.
        static Scene NewScene()
        {
            ScreenManager sm = Fakes.Manager();
            if (sm.Game.Services.GetService(typeof(IGraphicsDeviceService)) == null)
                new GraphicsDeviceManager(sm.Game);
            return new Scene(sm.Game.Content, null, sm);
        }

        [Fact]
        public void ARemovableShipGoesBackToThePoolButTheBaseStaysWithItsOwner()
        {
            Scene scene = NewScene();
            Ship abaddon = scene.AddShip(Vector2.Zero, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerBaseType, 0, false);
            scene.AddShip(Vector2.Zero, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerType, 1, false);
            Ship enemy = scene.AddShip(Vector2.Zero, EntityType.ENEMY_TYPE, NetworkEntityType.EnemyType, false);
            Assert.Equal(2, enemy.PoolID);
            Assert.Contains(enemy, scene.EnemyShips);

            abaddon.Removable = enemy.Removable = true;
            scene.ReturnRemovables();
            Assert.DoesNotContain(enemy, scene.EnemyShips);
            Assert.Equal(254, scene.ShipPool.AvailableCount);
            Assert.True(scene.ShipPool.IsNodeActive(scene.ShipPool.NodeArray[0]));
            Assert.Same(enemy, scene.AddShip(Vector2.Zero, EntityType.ENEMY_TYPE, NetworkEntityType.EnemyType, false));
        }

        [Fact]
        public void TheLevelFailsWhenTheBaseIsDestroyedOnceTheCameraHasShownIt()
        {
            Scene scene = NewScene();
            scene.Time = 42;
            scene.PlayerBase.Destroyed = true;
            Scene.camera.SetView(Vector2.Zero, .1f, 6, 400);
            scene.UpdateOutcome();
            Assert.False(scene.PlayerFail);

            Scene.camera.PlayerHasControl = true;
            scene.UpdateOutcome();
            Assert.True(scene.PlayerFail);
            Assert.False(scene.PlayerSuccess);
            Assert.Equal(TimeSpan.FromSeconds(42), scene.EndTime);
        }

        [Fact]
        public void ADeathmatchEndsInSuccessAfterTenMinutes()
        {
            Scene scene = NewScene();
            scene.LocalGameData.GameMode = GameMode.Deathmatch;
            scene.Time = 599;
            scene.UpdateOutcome();
            Assert.False(scene.PlayerSuccess);

            scene.Time = 600;
            scene.UpdateOutcome();
            Assert.True(scene.PlayerSuccess);
        }
    }
}
