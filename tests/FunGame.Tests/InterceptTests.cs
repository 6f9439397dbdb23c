using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    public class InterceptTests
    {
        // Textures are blank stand-ins, as the test has no graphics device.
        static Texture2D Blank()
        {
            var texture = (Texture2D)RuntimeHelpers.GetUninitializedObject(typeof(Texture2D));
            GC.SuppressFinalize(texture);
            return texture;
        }

        // The built content, but for its textures.
        class BuiltContent : ContentManager
        {
            public BuiltContent() : base(new GameServiceContainer(), Path.Combine(AppContext.BaseDirectory, "Content")) { }
            public override T Load<T>(string name) => typeof(T) == typeof(Texture2D) ? (T)(object)Blank() : base.Load<T>(name);
        }

        [Fact]
        public void ADestroyedAphidRaisesTheRatingByOneAndAMantisByThree()
        {
            ScreenManager sm = Fakes.Manager();
            if (sm.Game.Services.GetService(typeof(IGraphicsDeviceService)) == null)
                new GraphicsDeviceManager(sm.Game);
            AbaddonContent.explosion ??= Blank();
            sm.LocalGameData.GameMode = GameMode.Intercept;
            Scene scene = new Scene(new BuiltContent(), null, sm);
            scene.Player.Ship = scene.AddShip(Vector2.Zero, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerType, 1, false);
            foreach ((string transport, int rating) in new[] { ("EnemyTransport1", 1), ("EnemyTransport2", 4) })
            {
                Ship ship = scene.AddShip(Vector2.Zero, EntityType.ENEMY_TYPE, NetworkEntityType.EnemyType, false);
                ship.Attributes = Scene.content.Load<ShipAttributes>(transport);
                ship.ExplodeShip();
                Assert.Equal(rating, sm.LocalGameData.CurrentAmbushKills);
            }
        }
    }
}
