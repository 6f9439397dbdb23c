/*
 * Runs the shop list for the first ability slot. PopulateEntries fills it from the buy list for
 * the current level and game mode. Draw and GetSpecs show the selected entry's icon, stats and
 * description. AttemptPurchase checks the trial lock, the tutorial rule and cash before Purchase
 * equips the new ability, crediting the cost of the one it replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;


namespace FunGame {
    class Ability1BuyListMenu : BuyListMenu {
        public Ability1BuyListMenu(int index, GameScreen screen)
            : base(index, screen, "Ability1") {}

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
        }

        public override void PopulateEntries() {
            base.PopulateEntries();

            // Buy List Entries
            foreach (AbilityType type in Abilities.GetAbilityBuyList(screen.ScreenManager.LocalGameData.CurrentLevel, screen.ScreenManager.LocalGameData.GameMode)) {
                String name = Abilities.GetAbilityName(type);

                // Leaves out any ability whose name matches either equipped slot, so nothing
                // already owned is offered again, and always leaves out None and Afterburner.
                if ((name != Abilities.GetAbilityName(screen.ScreenManager.LocalPlayerData.Ability1)) && (name != Abilities.GetAbilityName(screen.ScreenManager.LocalPlayerData.Ability2)) && (type != AbilityType.None) && (type != AbilityType.Afterburner)) {
                    BuyListEntry entry = new BuyListEntry(name, name, Abilities.GetAbilityCost(type), 0, screen);
                    entry.BuyListType = BuyListType.Ability1;

                    // In trial mode, entries whose names contain these words are listed but
                    // locked, which sends AttemptPurchase into the buy-the-game path.
                    if ((name.Contains("Invuln")) || (name.Contains("Augmentation"))) {
                        if (screen.ScreenManager.IsTrialMode == true) {
                            entry.Locked = true;
                        }
                    }

                    menuEntries.Add(entry);
                }
            }

            currentlyEquipped = Abilities.GetAbilityName(screen.ScreenManager.LocalPlayerData.Ability1);
        }

        public override void Draw(GameTime gameTime) {
            // The icon is looked up by converting the selected entry's name back to its ability
            // type, so entry names must stay exact ability names.
            buyPicture.Texture = Icons.GetAbilityIconTexture(Abilities.GetAbilityType(menuEntries[selectedMenuEntry].Name));
            buyPicture.Size = new Vector2(100, 100);

            base.Draw(gameTime);

            desLabel.Position = descriptionPosition;
            desLabel.Draw(gameTime);
        }

        public override void GetSpecs() {
            base.GetSpecs();

            // Compares the selected ability with the one currently in slot 1 and fills the base
            // class's spec lists with the result.
            Abilities.GetSpecifications(Abilities.GetAbilityType(menuEntries[selectedMenuEntry].Name),
                                        screen.ScreenManager.LocalPlayerData.Ability1,
                                        specNames,
                                        floatSpecValues,
                                        specDiffs,
                                        specUnits);

            desLabel.LabelString = Abilities.GetAbilityDescription(Abilities.GetAbilityType(menuEntries[selectedMenuEntry].Name));
            desLabel.LineWidth = 400;
        }

        public override void AttemptPurchase(PlayerIndex playerIndex) {
            base.AttemptPurchase(playerIndex);

            // If not enough to purchase game, handle it
            if (menuEntries[selectedMenuEntry].Locked == true) {
                // A locked entry can go ahead only if PurchaseGame succeeds. Otherwise the
                // purchase fails and the method stops.
                if (screen.ScreenManager.PurchaseGame(playerIndex, ref pf) == false) {
                    PurchaseFail(playerIndex, FailReason.NotEnoughCash);
                    return;
                }
            }

            if (screen.ScreenManager.LocalGameData.GameMode == GameMode.Tutorial) {
                // Until the first Guardian is bought in the tutorial, any other choice fails and
                // sets CurrentGuardianTime to GuardianDisplayTime.
                if (!screen.ScreenManager.LocalGameData.FirstTutorialGuardianPurchased) {
                    if (!menuEntries[selectedMenuEntry].Name.Contains("Guardian")) {
                        PurchaseFail(playerIndex, FailReason.NotEnoughCash);
                        CurrentGuardianTime = GuardianDisplayTime;
                        return;
                    }
                }
            }

            // The current ability is credited at its full cost. With cash 200, a current cost of
            // 300 and an entry cost of 450, 500 ≥ 450, so the purchase goes ahead.
            if (((Abilities.GetAbilityCost(screen.ScreenManager.LocalPlayerData.Ability1) / 1) + screen.ScreenManager.LocalPlayerData.CurrentCash) >= menuEntries[selectedMenuEntry].Cost && PurchaseFailed == false) {
                Purchase(playerIndex);    // Successful purchase
            } else {
                PurchaseFail(playerIndex, FailReason.NotEnoughCash);     // Not enough money
            }
        }

        public override void Purchase(PlayerIndex playerIndex) {
            // The net cost is the entry cost minus the replaced ability's cost: 450 − 300 = 150
            // takes cash from 200 to 50. A cheaper entry gives a negative net cost and adds cash.
            netCost = menuEntries[selectedMenuEntry].Cost - (Abilities.GetAbilityCost(screen.ScreenManager.LocalPlayerData.Ability1) / 1);
            screen.ScreenManager.LocalPlayerData.CurrentCash -= netCost;

            // Set ability
            screen.ScreenManager.LocalPlayerData.Ability1 = Abilities.GetAbilityType(menuEntries[selectedMenuEntry].Name);

            // Sound
            base.Purchase(playerIndex);
        }
    }
}
