/*
 * Checks intercept scoring. Using a fake screen manager and built content, it adds a player ship,
 * then explodes two enemy transports in turn and reads the ambush kill count after each. The
 * shared explosion texture and the notification queue are saved first and restored in finally, so
 * later tests see them unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    public class InterceptTests
    {
        [Fact]
        public void ADestroyedAphidRaisesTheRatingByOneAndAMantisByThree()
        {
            ScreenManager sm = Fakes.Manager();
            // A GraphicsDeviceManager registers itself as a service of the game. Since every fake
            // manager shares one game, it is only created when no earlier test has registered one.
            if (sm.Game.Services.GetService(typeof(IGraphicsDeviceService)) == null)
                new GraphicsDeviceManager(sm.Game);
            // The game's start loads the explosion again, and its HUD shows the notices queued here;
            // the test leaves both as it found them.
            Texture2D explosion = AbaddonContent.explosion;
            Notification[] notices = NotificationSystem.CurrentNotifications.ToArray();
            AbaddonContent.explosion ??= Fakes.Blank();
            try
            {
                sm.LocalGameData.GameMode = GameMode.Intercept;
                Scene scene = new Scene(new Fakes.BuiltContent(), null, sm);
                scene.Player.Ship = scene.AddShip(Vector2.Zero, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerType, 1, false);
                // The ratings are running totals: the first transport brings the count to 1, and
                // the second adds 3 for 4.
                foreach ((string transport, int rating) in new[] { ("EnemyTransport1", 1), ("EnemyTransport2", 4) })
                {
                    Ship ship = scene.AddShip(Vector2.Zero, EntityType.ENEMY_TYPE, NetworkEntityType.EnemyType, false);
                    ship.Attributes = Scene.content.Load<ShipAttributes>(transport);
                    ship.ExplodeShip();
                    Assert.Equal(rating, sm.LocalGameData.CurrentAmbushKills);
                }
            }
            finally
            {
                AbaddonContent.explosion = explosion;
                NotificationSystem.Clear();
                foreach (Notification notice in notices)
                    NotificationSystem.CurrentNotifications.Enqueue(notice);
            }
        }
    }
}
