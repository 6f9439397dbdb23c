/*
 * Builds a Scene with real content or a fake content source and drives its ship pool, outcome and
 * docking logic directly instead of running frames. Each case sets Time, flags and trigger states
 * by hand, then calls UpdateOutcome or the private UpdateDocking through reflection. Scene.camera
 * is reached through the type, so its state is shared by every test in the class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    public class SceneTests
    {
        // As GameplayScreen builds it, on a game that never creates its graphics device.
        static Scene NewScene(ContentManager content = null)
        {
            ScreenManager sm = Fakes.Manager();
            // A GraphicsDeviceManager is added only when the game has no IGraphicsDeviceService
            // yet; its constructor registers itself with the game, so the new object needs no
            // variable.
            if (sm.Game.Services.GetService(typeof(IGraphicsDeviceService)) == null)
                new GraphicsDeviceManager(sm.Game);
            // A null content argument falls back to the game's own ContentManager.
            return new Scene(content ?? sm.Game.Content, null, sm);
        }

        [Fact]
        public void ARemovableShipGoesBackToThePoolButTheBaseStaysWithItsOwner()
        {
            Scene scene = NewScene();
            // The base and the first player ship are added with 0 and 1 as their fourth argument;
            // the enemy is added third and is expected to get PoolID 2.
            Ship abaddon = scene.AddShip(Vector2.Zero, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerBaseType, 0, false);
            scene.AddShip(Vector2.Zero, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerType, 1, false);
            Ship enemy = scene.AddShip(Vector2.Zero, EntityType.ENEMY_TYPE, NetworkEntityType.EnemyType, false);
            Assert.Equal(2, enemy.PoolID);
            Assert.Contains(enemy, scene.EnemyShips);

            // Both ships are flagged, but only the enemy leaves: it drops out of EnemyShips, 254
            // nodes are free (two still held by the base and the player ship), and node 0, the
            // base's, stays active.
            abaddon.Removable = enemy.Removable = true;
            scene.ReturnRemovables();
            Assert.DoesNotContain(enemy, scene.EnemyShips);
            Assert.Equal(254, scene.ShipPool.AvailableCount);
            Assert.True(scene.ShipPool.IsNodeActive(scene.ShipPool.NodeArray[0]));
            // The next enemy request returns the same Ship object, so the freed node is reused.
            Assert.Same(enemy, scene.AddShip(Vector2.Zero, EntityType.ENEMY_TYPE, NetworkEntityType.EnemyType, false));
        }

        [Fact]
        public void TheLevelFailsWhenTheBaseIsDestroyedOnceTheCameraHasShownIt()
        {
            Scene scene = NewScene();
            // These 42 seconds of scene time become EndTime once the level fails.
            scene.Time = 42;
            scene.PlayerBase.Destroyed = true;
            // With the view set but PlayerHasControl still false, a destroyed base does not fail
            // the level; once control is on, the next UpdateOutcome sets PlayerFail and leaves
            // PlayerSuccess false.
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
            // 599 gives no success and 600 does, so the limit is met at Time >= 600.
            scene.Time = 599;
            scene.UpdateOutcome();
            Assert.False(scene.PlayerSuccess);

            scene.Time = 600;
            scene.UpdateOutcome();
            Assert.True(scene.PlayerSuccess);
        }

        [Fact]
        public void ALostPilotComesBackDockedUnlessTheStoryAllowsNoDockingScreen()
        {
            Scene scene = NewScene(new Fakes.BuiltContent());
            scene.LocalGameData.GameMode = GameMode.Story;
            scene.Time = 50;
            scene.LocalPlayerData.CurrentShipAttributes = new ShipAttributes { Name = "" };
            // Reads the private static texture cache of ProjectileTextures; only names that were
            // not already cached go into added, so cleanup removes just those.
            var textures = (Dictionary<string, Texture2D>)typeof(ProjectileTextures).GetField("projectileTextures", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The game's start loads these names into the cache and throws on any already there, so
            // the names added here leave it again.
            var added = new List<string>();
            foreach (string texture in new[] { "invulnerability1", "invulnerability2", "shield", "squadLeaderAura" })
                if (textures.TryAdd("Images\\" + texture, Fakes.Blank()))
                    added.Add("Images\\" + texture);
            try
            {
                // The base is at (1500, 0) and the player ship at the origin, so the final
                // position check can tell a move to the base from staying put.
                scene.PlayerBase.Ship = scene.AddShip(new Vector2(1500, 0), EntityType.PLAYER_TYPE, NetworkEntityType.PlayerBaseType, 0, false);
                Ship ship = scene.Player.Ship = scene.AddShip(Vector2.Zero, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerType, 1, false);
                var table = (Dictionary<string, Trigger>)typeof(TriggerSystem).GetField("triggers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene.TriggerSystem);
                MethodInfo updateDocking = typeof(Scene).GetMethod("UpdateDocking", BindingFlags.NonPublic | BindingFlags.Instance);
                // Flags the ship as removable and the player as dead, then runs docking twice, the
                // second time with 3.1 more seconds of scene time.
                void LoseThePilot()
                {
                    ship.Removable = scene.PlayerDied = true;
                    updateDocking.Invoke(scene, new object[] { new GameTime() });
                    scene.Time += 3.1;
                    updateDocking.Invoke(scene, new object[] { new GameTime() });
                }

                // Level 2 before its station falls: back docked, to undock from the docking screen.
                scene.TriggerSystem.Initialize();
                table["Level1_CameraArrive_1"].Triggered = true;
                LoseThePilot();
                Assert.True(scene.PlayerDocked);
                // Clears the docked flag and runs docking once more before the StationDestroyed
                // case.
                scene.PlayerDocked = false;
                updateDocking.Invoke(scene, new object[] { new GameTime() });

                // Once StationDestroyed has fired no docking screen opens until the final dock.
                table["StationDestroyed"].Triggered = true;
                LoseThePilot();
                // Here the pilot does not end up docked; the ship is kept (Removable cleared) and
                // placed at the base's (1500, 0).
                Assert.False(scene.PlayerDocked);
                Assert.False(ship.Removable);
                Assert.Equal(new Vector2(1500, 0), ship.K.position);
            }
            finally
            {
                foreach (string texture in added)
                    textures.Remove(texture);
            }
        }
    }
}
