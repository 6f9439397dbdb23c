/*
 * Runs a particle system and a shockwave over stepped game time with no graphics device. Elapsed
 * makes a GameTime with zero total time and the given elapsed seconds. Target places a 100-armour
 * ship on the x axis of a scene made without its constructor. It gives the ship that scene through
 * a private field and adds it to the scene's enemy list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using FunGame.ParticleSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace FunGame.Tests
{
    public class ParticleTests
    {
        static GameTime Elapsed(double seconds) => new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));

        [Fact]
        public void ParticlesAgeOutAfterTheirDuration()
        {
            var smoke = new SmokeParticleSystem(null, null);
            // The live particle count is private to the base class, so it is read by reflection.
            FieldInfo count = typeof(ParticleSystem.ParticleSystem).GetField("count", BindingFlags.NonPublic | BindingFlags.Instance);
            smoke.AddParticles(Vector3.Zero, Vector3.UnitX, 3);
            // At 3.9 s the first three particles are still alive, and a fourth joins them for four
            // in all. At 0.2 s later the first three are 4.1 s old and gone, while the fourth
            // remains. That puts the smoke lifetime between 3.9 and 4.1 s.
            smoke.Update(Elapsed(3.9));
            smoke.AddParticle(Vector3.Zero, Vector3.UnitX);
            Assert.Equal(4, count.GetValue(smoke));
            smoke.Update(Elapsed(0.2));
            Assert.Equal(1, count.GetValue(smoke));
        }

        static Ship Target(Scene scene, float distance)
        {
            var ship = new Ship { Removable = false, Armor = 100 };
            ship.K.position = new Vector2(distance, 0);
            typeof(Ship).GetField("parentScene", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ship, scene);
            scene.EnemyShips.Add(ship);
            return ship;
        }

        [Fact]
        public void ShockwaveGrowsToItsLimitAndDamagesWhatItReachesOnce()
        {
            // The game's start loads the shockwave picture again; the test leaves it as it found it.
            Texture2D shock1 = AbaddonContent.shock1;
            AbaddonContent.shock1 = Fakes.Blank();
            try
            {
                var scene = (Scene)RuntimeHelpers.GetUninitializedObject(typeof(Scene));
                scene.EnemyShips = new List<Ship>();
                scene.Player = (Player)RuntimeHelpers.GetUninitializedObject(typeof(Player));
                typeof(Player).GetField("ship", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene.Player, new Ship());
                // The two ships sit at 300 and 1000 along x, on either side of the 400 passed to
                // the shockwave.
                Ship near = Target(scene, 300), far = Target(scene, 1000);

                var wave = new AnimatedSprite();
                wave.InitializeShockwave(Vector2.Zero, 400, scene, 5, EntityType.PLAYER_TYPE, NetworkEntityType.DontCare, -1, Color.White, true, false);
                // Sixty steps of 0.02 s make 1.2 s, enough for the wave to reach scale 2 and be
                // marked removable. Over all those steps, the near ship loses 5 armour only once,
                // matching the 5 passed in, and the far ship loses none.
                for (int i = 0; i < 60; i++)
                    wave.Update(Elapsed(0.02));
                Assert.Equal(2f, wave.Scale);
                Assert.True(wave.Removable);
                Assert.Equal(95f, near.Armor);
                Assert.Equal(100f, far.Armor);
            }
            finally
            {
                AbaddonContent.shock1 = shock1;
            }
        }
    }
}
