/*
 * Checks two small rules. The wallet's previous cash follows SetPreviousCash. Each versus turret's
 * repair level must give a weapon path under Weapons/ and a defined minimum size.
 */
using System;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    public class NamesAndFormsTests
    {
        [Fact]
        public void HudKeepsShownCashAsPreviousCash()
        {
            PlayerWallet wallet = new PlayerWallet();
            wallet.SetCash(500);
            wallet.SetPreviousCash();
            Assert.Equal(500, wallet.Cash);
            Assert.Equal(500, wallet.PreviousCash);
        }

        [Fact]
        public void EveryTurretRepairLevelHasWeaponAndTargetSize()
        {
            GameData gameData = new GameData();
            gameData.SetVersusTurrets();
            // Each repair level must have an entry in both tables.
            foreach (TurretInfo info in gameData.AbaddonTurretInfo)
            {
                Assert.StartsWith("Weapons/", GameData.AbaddonTurretFileStrings[info.RepairLevel]);
                Assert.True(Enum.IsDefined(GameData.AbaddonTurretMinimumSizes[info.RepairLevel]));
            }
        }
    }
}
