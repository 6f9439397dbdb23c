/*
 * Uses the shop menus as a player would, with a fake screen manager and an OrbManagementScreen as
 * host, and reads each charge as the drop in CurrentCash. The buy lists are static, so the pricing
 * test clears them and adds its own entries. The last test checks ability specifications without a
 * menu.
 */
using Microsoft.Xna.Framework;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Weapons differ only by name and Value; reload time is fixed and the description repeats
        /// the name.
        /// </summary>
        static WeaponAttributes Weapon(string name, float value) => new WeaponAttributes { Name = name, Value = value, ReloadTime = 100, Description = name };

        // Buys the menu's entry at index with the cash given and returns what it charged.
        static float Buy(BuyListMenu menu, PlayerData player, float cash, int index = 0)
        {
            player.CurrentCash = cash;
            // A refused selection leaves CurrentCash unchanged, so Buy then returns 0.
            menu.UpdateMenuItems();
            for (int i = 0; i < index; i++)
                menu.MenuDown(false);
            menu.Update(new GameTime());
            menu.Select(PlayerIndex.One);
            return cash - player.CurrentCash;
        }

        [Fact]
        public void EachTabChargesItsCostAndRefusesWithoutCashHardPointOrFullGame()
        {
            ScreenManager sm = Fakes.Manager();
            GameScreen screen = new OrbManagementScreen { ScreenManager = sm };
            PlayerData p = sm.LocalPlayerData;
            // Clearing first keeps entries left by other tests from shifting the menu indexes used
            // below.
            BuyLists.ClearLists();
            BuyLists.AddTurret("Laser Turret 2", Weapon("Laser Turret 2", 900));
            BuyLists.AddFixedGun("Laser Gun 2", Weapon("Laser Gun 2", 700));
            BuyLists.AddFixedGun("Bomber Gun 1", Weapon("Bomber Gun 1", 100));
            BuyLists.AddShip("Guardian 2", new ShipAttributes { Name = "Guardian 2", ShipValue = 5000, Description = "" });
            p.TurretAttributes = Weapon("Laser Turret 1", 400);
            p.ForwardGunAttributes = Weapon("Laser Gun 1", 200);
            p.CurrentShipAttributes = new ShipAttributes { Name = "Guardian 1", ShipValue = 1000 };

            // The first ship sets no NumTurrets and nothing is charged; with NumTurrets 2 the
            // turret costs its 900 minus the equipped 400, which is 500.
            Assert.Equal(0, Buy(new TurretBuyListMenu(0, screen), p, 10000));
            p.CurrentShipAttributes = new ShipAttributes { Name = "Guardian 1", ShipValue = 1000, NumTurrets = 2 };
            Assert.Equal(500, Buy(new TurretBuyListMenu(0, screen), p, 10000));
            // Guns also charge the difference: 700 - 200 = 500, refused with only 400 cash; after
            // that purchase the second entry charges nothing.
            Assert.Equal(0, Buy(new GunBuyListMenu(0, screen), p, 400));
            Assert.Equal(500, Buy(new GunBuyListMenu(0, screen), p, 10000));
            Assert.Equal(0, Buy(new GunBuyListMenu(0, screen), p, 10000, 1));
            // The new ship costs its value minus the current one's: 5000 - 1000 = 4000.
            Assert.Equal(4000, Buy(new ShipBuyListMenu(0, screen), p, 10000));
            Assert.Equal(2000, Buy(new Ability1BuyListMenu(0, screen), p, 10000));
            // The second ability is refused with 1000 cash and costs 3000 once cash is enough.
            Assert.Equal(0, Buy(new Ability2BuyListMenu(0, screen), p, 1000));
            Assert.Equal(3000, Buy(new Ability2BuyListMenu(0, screen), p, 10000));
        }

        [Fact]
        public void ThreeEqualOrbsCombineIntoOneOfTheNextLevel()
        {
            ScreenManager sm = Fakes.Manager();
            PlayerData p = sm.LocalPlayerData;
            for (int i = 0; i < 3; i++)
                p.AddPowerOrbToInventory(new PowerOrb(new PowerOrbAttributes { Type = PowerOrbTypes.Emerald, Level = PowerOrbLevels.Shiny }));
            OrbInventoryMenu menu = new OrbInventoryMenu(false, 0, new OrbManagementScreen { ScreenManager = sm });
            menu.UpdateMenuItems();
            // MenuRight runs after each Select2, so the three picks land on three different
            // entries, one for each orb.
            for (int i = 0; i < 3; i++, menu.MenuRight(false))
                menu.Select2(PlayerIndex.One);
            // Three Shiny Emerald orbs leave a single Glowing orb.
            PowerOrb orb = Assert.Single(p.PowerOrbInventory);
            Assert.Equal(PowerOrbLevels.Glowing, orb.Attributes.Level);
        }

        [Fact]
        public void AbilitySpecsCompareAgainstTheEquippedOne()
        {
            var names = new System.Collections.Generic.List<string>(); var values = new System.Collections.Generic.List<float>(); var diffs = new System.Collections.Generic.List<int>();
            Abilities.GetSpecifications(AbilityType.Repel, AbilityType.HolyCross, names, values, diffs, new System.Collections.Generic.List<string>());
            Assert.Equal(new[] { "Cost: ", "Energy Use: " }, names);
            Assert.Equal(new[] { 3000f, 40f }, values);
            Assert.Equal(new[] { -40, -33 }, diffs);
        }
    }
}
