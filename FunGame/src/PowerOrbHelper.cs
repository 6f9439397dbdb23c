/*
 * Decides whether a destroyed ship drops a power orb and, if so, spawns one from the scene's orb
 * pool at the ship's position. A single random roll in [0, 1] decides both things: whether an orb
 * drops at all, and how high its level is. The drop chance grows with the ship's size class. The
 * highest level allowed is capped by the ship's value. On campaign level 2 the chance is raised
 * until the "PowerOrb" trigger has run, and the level is always forced to 1.
 */
using Microsoft.Xna.Framework;
using FunGame;
using SharedContent;

namespace FunGame
{
    public static class PowerOrbHelper
    {
        public static void DropRandomPowerOrb(Ship ship, Scene scene)
        {


            float orbChance = 0.002f;

            if (scene.LocalGameData.CurrentLevel == 2)
            {
                if (!scene.TriggerSystem.TriggerExecuted("PowerOrb"))
                {
                    orbChance = 0.015f;
                }

            }
            // The size class becomes a multiplier from 1 upward, so a class-0 ship keeps the base
            // chance and a class-2 ship triples it.
            int sizeValue = ((int)ship.Attributes.SizeType + 1);


            orbChance = orbChance * sizeValue;

            // A ship value of 2500 gives 2, which caps the orb at level 2. Values below 1000 still
            // allow level 1, and values of 4000 or more allow level 4.
            int orbLevelValue = (int)(ship.Attributes.ShipValue / 1000.0f);
            orbLevelValue = MathHelper.Clamp(orbLevelValue, 1, 4);


            float randChance = RandomMath.RandomBetween(0.0f, 1.0f);

            int orbLevel = 1;

            // The level bands are nested slices of the drop chance. With an orbChance of 0.004, a
            // roll below 0.00025 gives level 4, below 0.00075 gives level 3, below 0.00175 gives
            // level 2, and anything up to 0.004 gives level 1. The same roll is checked against
            // orbChance below, so every level band also counts as a drop.
            if (randChance < orbChance * (1.0f / 16.0f))
            {
                orbLevel = 4;
            }
            else if (randChance < orbChance * (3.0f / 16.0f ))
            {
                orbLevel = 3;
            }
            else if (randChance < orbChance * (7.0f / 16.0f))
            {
                orbLevel = 2;
            }

            orbLevel = MathHelper.Clamp(orbLevel, 1, orbLevelValue);

            if (scene.LocalGameData.CurrentLevel == 2)
            {
                orbLevel = 1;
            }
            

            if (randChance <= orbChance)
            {

                PowerOrbTypes pot = (PowerOrbTypes)RandomMath.RandomIntBetween(0, Extensions.GetEnumLength(typeof(PowerOrbTypes)) - 1);

                // When the pool has no free orb, the drop is skipped silently.
                if (scene.OrbPool.AvailableCount > 0)
                {
                    MoneyOrb po = scene.AddPowerOrb(pot, (SharedContent.PowerOrbLevels)orbLevel);
                    po.LayerDepth = 1.0f;
                    po.K.position = ship.K.position;
                    po.K.velocity = Vector2.Zero;
                }
            }

        }
    }
}
