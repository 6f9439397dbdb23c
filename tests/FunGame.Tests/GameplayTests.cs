/*
 * Checks that fleeing from a gate at the ship's exact position, a zero offset, still yields an
 * acceleration that is a number, not NaN.
 */
using Microsoft.Xna.Framework;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    public class GameplayTests
    {
        [Fact]
        public void ShipSpawnedOnItsGateFleesWithoutNaN()
        {
            Ship ship = new Ship();
            ship.Attributes = new ShipAttributes { Thrust = 1600, Weight = 4000, CollisionRadius = 50 };
            Ship gate = new Ship();
            ship.K.position = gate.K.position = new Vector2(9000, 0);
            Steering.FleeSteering(ship, gate);
            Assert.False(float.IsNaN(ship.K.acceleration.X));
        }
    }
}
