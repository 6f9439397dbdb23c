/*
 * Runs the turret purchase menu on top of BuyListMenu. PopulateEntries offers an upgrade, or a
 * maxed marker, for the equipped turret, plus every TurretList entry whose name ends in 1 and
 * whose first six characters differ from the equipped turret's. GetSpecs and Draw show the
 * selected turret's figures, icon and description. AttemptPurchase screens the selection before
 * Purchase trades in the equipped turret. Every step looks selections up in BuyLists by entry
 * Name, so the lists must be loaded for the current level beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SharedContent;

namespace FunGame
{
    class TurretBuyListMenu : BuyListMenu
    {
        public TurretBuyListMenu(int index, GameScreen screen)
            : base(index, screen, "Turrets")
        {
        }

        public override void PopulateEntries()
        {
            base.PopulateEntries();
            WeaponAttributes turretAtt = screen.ScreenManager.LocalPlayerData.TurretAttributes;

            // A null name means no turret is equipped: no upgrade entry is offered, and the prefix
            // compared below becomes "".
            if (turretAtt.Name != null)
            {
                string nextLevelName = turretAtt.Name.IncreaseAttributeNameLevel();
                // Upgrade detection relies on the lookup throwing: if the next-level name is not
                // in TurretList for this level, the catch turns the entry into a maxed one. The
                // upgrade's cost is the next level's Value cast to int, which truncates.
                try
                {
                    WeaponAttributes nextLevelTurretAtt = BuyLists.GetTurretAttributes(nextLevelName);
                    BuyListEntry buyLE = new BuyListEntry("Upgrade", nextLevelName, (int)nextLevelTurretAtt.Value, 0, screen);
                    buyLE.BuyListType = BuyListType.Turret;
                    menuEntries.Add(buyLE);
                }
                catch
                {
                    // The maxed entry repeats the current name, costs 0 and is flagged Maxed,
                    // which AttemptPurchase refuses.
                    BuyListEntry buyLE = new BuyListEntry(turretAtt.Name, turretAtt.Name, 0, 0, screen);
                    buyLE.BuyListType = BuyListType.Turret;
                    buyLE.Maxed = true;
                    menuEntries.Add(buyLE);
                }
            }

            WeaponAttributes att;
            string attName;
            string oldAttName;
            foreach (KeyValuePair<string, WeaponAttributes> ele in BuyLists.TurretList)
            {
                att = ele.Value;
                attName = att.Name;
                // Substring(0, 6) throws on shorter names, so the equipped name and every listed
                // name need at least six characters. Example: with an equipped name starting
                // "Abcdef", a listed "Abcdef1" is skipped and "Ghijkl1" is offered.
                oldAttName = turretAtt.Name == null ? "" : turretAtt.Name.Substring(0, 6);
                if (attName.EndsWith("1") && attName.Substring(0, 6) != oldAttName)
                {
                    BuyListEntry buyLE = new BuyListEntry(attName, attName, (int)ele.Value.Value, 0, screen);
                    buyLE.BuyListType = BuyListType.Turret;
                    // In trial mode, names containing "Seeker" are still listed but marked Locked,
                    // so buying one needs PurchaseGame to succeed.
                    if (attName.Contains("Seeker") && screen.ScreenManager.IsTrialMode)
                    {
                        buyLE.Locked = true;
                    }
                    menuEntries.Add(buyLE);
                }
            }
            

            if (screen.ScreenManager.LocalPlayerData.CurrentShipAttributes.NumTurrets > 0)
            {
                currentlyEquipped = screen.ScreenManager.LocalPlayerData.TurretAttributes.Name;
            }
            else
            {
                currentlyEquipped = "Ship has 0 turrets!";
            }
        }


        public override void Draw(GameTime gameTime)
        {
            // The icon and its size are set before base.Draw, and the description label is
            // positioned and drawn after it.
            buyPicture.Texture = Icons.GetWeaponIconTexture(menuEntries[selectedMenuEntry].Name);
            buyPicture.Size = new Vector2(100, 100);
            base.Draw(gameTime);
            desLabel.Position = descriptionPosition;
            desLabel.Draw(gameTime);
        }

        public override void GetSpecs()
        {
            base.GetSpecs();
            WeaponAttributes att = BuyLists.GetTurretAttributes(menuEntries[selectedMenuEntry].Name);
            // Passes the equipped turret's attributes as the comparison argument; a selected name
            // missing from TurretList throws here.
            att.GetWeaponSpecifications(specNames, floatSpecValues, intSpecValues, specDiffs, specUnits, screen.ScreenManager.LocalPlayerData.TurretAttributes);


            desLabel.LabelString = BuyLists.GetTurretAttributes(menuEntries[selectedMenuEntry].Name).Description;
            desLabel.LineWidth = 400;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Checks run in order and the first match decides: maxed, then locked, then the tutorial
        /// rule, then slots and money. Because &amp;&amp; short-circuits, PurchaseGame is called
        /// only for locked entries.
        /// </summary>
        public override void AttemptPurchase(PlayerIndex playerIndex)
        {
            base.AttemptPurchase(playerIndex);
            if (menuEntries[selectedMenuEntry].Maxed)
            {
                PurchaseFail(playerIndex, FailReason.None);
            }
            else if (menuEntries[selectedMenuEntry].Locked && !screen.ScreenManager.PurchaseGame(playerIndex, ref pf))
            {
                PurchaseFail(playerIndex, FailReason.None);
            }
            else if (screen.ScreenManager.LocalGameData.GameMode == GameMode.Tutorial && !screen.ScreenManager.LocalGameData.FirstTutorialGuardianPurchased
                && !menuEntries[selectedMenuEntry].Name.Contains("Guardian"))
            {
                // In the tutorial, until the first guardian purchase is recorded, any name lacking
                // "Guardian" is refused and the guardian message timer is reset.
                PurchaseFail(playerIndex, FailReason.NotEnoughCash);
                CurrentGuardianTime = GuardianDisplayTime;
            }
            else if (screen.ScreenManager.LocalPlayerData.CurrentShipAttributes.NumTurrets > 0 && !PurchaseFailed )
            {
                // The equipped turret's full Value counts as a trade-in. Example: Value 300, cash
                // 500 and cost 700 give 800 >= 700, so the purchase goes ahead.
                if ((screen.ScreenManager.LocalPlayerData.TurretAttributes.Value / 1.0f + screen.ScreenManager.LocalPlayerData.CurrentCash)
                    >= menuEntries[selectedMenuEntry].Cost)
                {
                    Purchase(playerIndex);
                }
                else
                {
                    PurchaseFail(playerIndex, FailReason.NotEnoughCash);
                }
            }
            else
            {
                // Reached both when the ship has no turret slots and when PurchaseFailed is
                // already set.
                PurchaseFail(playerIndex, FailReason.NoHardPoints);
            }
        }

        public override void Purchase(PlayerIndex playerIndex)
        {
            // This must run before TurretAttributes is replaced, since it uses the old turret's
            // Value. The cast truncates first, so Value 300.5 and cost 700 give a netCost of 400.
            // A cheaper choice makes netCost negative, which raises cash.
            netCost = menuEntries[selectedMenuEntry].Cost - (int)screen.ScreenManager.LocalPlayerData.TurretAttributes.Value / 1;
            screen.ScreenManager.LocalPlayerData.CurrentCash -= netCost;
            screen.ScreenManager.LocalPlayerData.TurretAttributes = BuyLists.GetTurretAttributes(menuEntries[selectedMenuEntry].Name);
            base.Purchase(playerIndex);
        }
    }
}
