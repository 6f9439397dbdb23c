/*
 * Builds the shop list for forward fixed guns and carries out their purchase. PopulateEntries adds
 * one entry for the equipped gun: either an upgrade to its next level or, when that level cannot
 * be looked up, a maxed entry. It then lists the level-one guns of every other family. Draw and
 * GetSpecs look up the selected entry's attributes by its Name. AttemptPurchase runs the selection
 * through the maxed, locked, tutorial and cash checks before calling Purchase. Purchase counts the
 * equipped gun's value against the cost.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedContent;

namespace FunGame
{
    class GunBuyListMenu : BuyListMenu
    {
        public GunBuyListMenu(int index, GameScreen screen)
            : base(index, screen, "FixedGuns")
        {


        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void PopulateEntries()
        {
            base.PopulateEntries();
            // A null Name here means no forward gun is equipped, so no upgrade or maxed entry is
            // added.
            WeaponAttributes currentAttr = screen.ScreenManager.LocalPlayerData.ForwardGunAttributes;

            string curName;
            

            if (currentAttr.Name != null)
            {
                // curName becomes the name returned by IncreaseAttributeNameLevel for the equipped
                // gun, and that name is then looked up in the fixed gun list.
                curName = currentAttr.Name.IncreaseAttributeNameLevel();
                // Any exception from the lookup or from building the entry is treated as there
                // being no next level, so a maxed entry is added instead.
                try
                {
                    WeaponAttributes nextAttr = BuyLists.GetFixedGunAttributes(curName);

                    // The upgrade entry is labelled "Upgrade" and keeps the next-level name, which
                    // is what Draw, GetSpecs and Purchase look up; its cost is nextAttr.Value cut
                    // to an int.
                    BuyListEntry bl = new BuyListEntry("Upgrade", curName, (int)nextAttr.Value, 0, screen);
                    bl.BuyListType = BuyListType.FixedGun;
                    menuEntries.Add(bl);
                }
                catch
                {
                    // The maxed entry costs 0 and keeps the current name; AttemptPurchase rejects
                    // it through the Maxed flag.
                    BuyListEntry maxed = new BuyListEntry(currentAttr.Name, currentAttr.Name, 0, 0, screen);
                    maxed.BuyListType = BuyListType.FixedGun;
                    maxed.Maxed = true;
                    menuEntries.Add(maxed);
                }
            }
            foreach (KeyValuePair<string, WeaponAttributes> pair in BuyLists.FixedGunList)
            {
                WeaponAttributes wp = pair.Value;
                string name = wp.Name;

                // Lists only level-1 guns from families other than the equipped one. This reads
                // Name.Substring(0, 6), so both names need at least six characters; with no gun
                // equipped every level-1 gun is listed.
                if (name.EndsWith("1") && (currentAttr.Name == null || name.Substring(0, 6) != currentAttr.Name.Substring(0, 6)))
                {
                    BuyListEntry entry = new BuyListEntry(name, name, (int)pair.Value.Value, 0, screen);
                    entry.BuyListType = BuyListType.FixedGun;
                    // In trial mode, guns whose name contains "Bomb" are still listed but locked,
                    // and AttemptPurchase asks for the full game before it will sell them.
                    if (name.Contains("Bomb") && screen.ScreenManager.IsTrialMode)
                    {
                        entry.Locked = true;
                    }

                    menuEntries.Add(entry);
                }
            }

            // Falls back to an empty string when no gun is equipped.
            currentlyEquipped = screen.ScreenManager.LocalPlayerData.ForwardGunAttributes.Name ?? "";
        }

        public override void Draw(GameTime gameTime)
        {

            screen.ScreenManager.Game.Content.Load<ProjectileAttributes>(BuyLists.GetFixedGunAttributes(menuEntries[selectedMenuEntry].Name).ProjectileFileName);

            buyPicture.Texture = Icons.GetWeaponIconTexture(menuEntries[selectedMenuEntry].Name);
            buyPicture.Size = new Vector2(100);

            base.Draw(gameTime);

            desLabel.Position = descriptionPosition;
            desLabel.Draw(gameTime);
        }

        public override void GetSpecs()
        {
            base.GetSpecs();
            WeaponAttributes wa = BuyLists.GetFixedGunAttributes(menuEntries[selectedMenuEntry].Name);
            // The equipped gun's attributes are passed as the comparison argument while the spec
            // name, value, diff and unit lists are filled.
            wa.GetWeaponSpecifications(specNames, floatSpecValues, intSpecValues, specDiffs, specUnits, screen.ScreenManager.LocalPlayerData.ForwardGunAttributes);
            desLabel.LabelString = BuyLists.GetFixedGunAttributes(menuEntries[selectedMenuEntry].Name).Description;
            desLabel.LineWidth = 400;
        }

        public override void AttemptPurchase(PlayerIndex playerIndex)
        {
            base.AttemptPurchase(playerIndex);

            // Maxed entries always fail, because there is nothing further to buy.
            if (menuEntries[selectedMenuEntry].Maxed == true)
            {
                PurchaseFail(playerIndex, FailReason.None);
                return;
            }
            // Short-circuit: PurchaseGame is only called for locked entries, and the attempt fails
            // only when that call returns false.
            if (menuEntries[selectedMenuEntry].Locked == true && !screen.ScreenManager.PurchaseGame(playerIndex, ref pf))
            {
                PurchaseFail(playerIndex, FailReason.None);
                return;
            }

            // During the tutorial, until the first Guardian has been bought, any name without
            // "Guardian" fails as NotEnoughCash and starts the Guardian display timer.
            if (screen.ScreenManager.LocalGameData.GameMode == GameMode.Tutorial && ! screen.ScreenManager.LocalGameData.FirstTutorialGuardianPurchased && ! menuEntries[selectedMenuEntry].Name.Contains("Guardian"))
            {
                PurchaseFail(playerIndex, FailReason.NotEnoughCash);
                this.CurrentGuardianTime = GuardianDisplayTime;
                return;
            }

            // The equipped gun's value counts as a trade-in. For example, a value of 300, cash of
            // 500 and a cost of 700 give 800 ≥ 700, so the check passes.
            if ((screen.ScreenManager.LocalPlayerData.ForwardGunAttributes.Value / 1f) +
                screen.ScreenManager.LocalPlayerData.CurrentCash >= menuEntries[selectedMenuEntry].Cost)
            {
                // Even with enough funds, the purchase only goes ahead while PurchaseFailed is
                // false; otherwise control falls through to the NotEnoughCash failure below.
                if (PurchaseFailed == false)
                {
                    Purchase(playerIndex);
                    return;
                }
            }

            

            PurchaseFail(playerIndex, FailReason.NotEnoughCash);




        }

        public override void Purchase(PlayerIndex playerIndex)
        {

            // The cast binds before the division, so the value is truncated and then divided by 1.
            // For example, a cost of 700 and a value of 300.6 give a netCost of 400. If the
            // equipped gun is worth more than the cost, netCost is negative and cash goes up.
            netCost = menuEntries[selectedMenuEntry].Cost - (int)screen.ScreenManager.LocalPlayerData.ForwardGunAttributes.Value / 1;

            screen.ScreenManager.LocalPlayerData.CurrentCash -= netCost;
            
            // The new attributes replace the equipped ones before base.Purchase runs.
            screen.ScreenManager.LocalPlayerData.ForwardGunAttributes = BuyLists.GetFixedGunAttributes(menuEntries[selectedMenuEntry].Name);
            base.Purchase(playerIndex);
        }

    }
}
