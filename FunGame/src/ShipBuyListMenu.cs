/*
 * Ship page of the buy menu. PopulateEntries lists an upgrade to the next level of the current
 * hull, or a maxed placeholder when none exists, followed by the level-1 hull of each other ship
 * line. Draw and GetSpecs look up the selected entry's ShipAttributes by name for its picture,
 * specs and description. AttemptPurchase applies the tutorial, maxed, locked and cash checks,
 * counting the current ship's value as trade-in credit. Purchase then deducts the net cost, swaps
 * the attributes and reinstalls equipment.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using SharedContent;


namespace FunGame
{
    class ShipBuyListMenu : BuyListMenu
    {

        /// <summary>
        /// Passes the "Ships" title and the menu index to the shared buy-list base.
        /// </summary>
        public ShipBuyListMenu(int index, GameScreen screen) : base(index, screen, "Ships") { }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void PopulateEntries()
        {

            base.PopulateEntries();

            ShipAttributes SourceData = screen.ScreenManager.LocalPlayerData.CurrentShipAttributes;

            // Without a current ship name no upgrade entry is added, and the loop below lists
            // every level-1 hull.
            if (SourceData.Name != null)
            {

                // The upgrade candidate is the current ship's name raised one level.
                string upgradeName = SourceData.Name.IncreaseAttributeNameLevel();
                
                // Any exception from the lookup or from creating the entry turns into a zero-cost
                // entry named after the current ship and marked Maxed. AttemptPurchase always
                // refuses Maxed entries.
                try
                {
                    ShipAttributes upgradeSource = BuyLists.GetShipAttributes(upgradeName);
                    BuyListEntry upgrade = new BuyListEntry("Upgrade", upgradeName, (int)upgradeSource.ShipValue, 0, screen);
                    upgrade.BuyListType = BuyListType.Ship;
                    menuEntries.Add(upgrade);
                }catch
                {
                    BuyListEntry BadEntry = new BuyListEntry(SourceData.Name, SourceData.Name, 0, 0, screen);
                    BadEntry.BuyListType = BuyListType.Ship;
                    BadEntry.Maxed = true;
                    menuEntries.Add(BadEntry);
                }
          
             }
            foreach (KeyValuePair<string, ShipAttributes> shipEntry in BuyLists.ShipList)
            {
                ShipAttributes ShipSource = shipEntry.Value;
                string shipName = ShipSource.Name;
                // Only names ending in "1" are listed, and a ship sharing its first six characters
                // with the current ship is skipped. That line is then offered only through the
                // upgrade entry. Names shorter than six characters make Substring throw.
                if (shipName.EndsWith("1") && (SourceData.Name == null || shipName.Substring(0,6) != SourceData.Name.Substring(0,6)))
                {
                    BuyListEntry TempEntry = new BuyListEntry(shipName, shipName, (int)shipEntry.Value.ShipValue, 0, screen);
                    TempEntry.BuyListType = BuyListType.Ship;
                    // In trial mode Seraph hulls are listed but locked, so buying one routes
                    // through the full-game purchase.
                    if (shipName.Contains("Seraph") && screen.ScreenManager.IsTrialMode)
                    {
                       TempEntry.Locked = true;
                    }
                    menuEntries.Add(TempEntry);
                }

            }
           
            // An empty string stands for no equipped ship, so nothing is marked as equipped.
            currentlyEquipped = screen.ScreenManager.LocalPlayerData.CurrentShipAttributes.Name ?? "";
            
        }

        public override void Draw(GameTime gameTime)
        {
           
            // The picture is looked up on every frame from the selected entry's name, which must
            // exist in BuyLists.
            buyPicture.Texture = screen.ScreenManager.Game.Content.Load<Texture2D>(BuyLists.GetShipAttributes(menuEntries[selectedMenuEntry].Name).FileName);
           
            base.Draw(gameTime);
            // The description label is drawn after the base, so it appears on top of the base
            // menu.
            desLabel.Position = descriptionPosition;
            desLabel.Draw(gameTime);
        }

        public override void GetSpecs()
        {
            base.GetSpecs();

            ShipAttributes ChosenShipAttributes = (BuyLists.GetShipAttributes(menuEntries[selectedMenuEntry].Name));

            // Specs are computed against the currently owned ship, so specDiffs show the change
            // from buying the selection.
            ChosenShipAttributes.GetShipSpecifications(specNames, floatSpecValues, intSpecValues, specDiffs, specUnits, screen.ScreenManager.LocalPlayerData.CurrentShipAttributes);

            desLabel.LabelString = BuyLists.GetShipAttributes(menuEntries[selectedMenuEntry].Name).Description;
            desLabel.LineWidth = 400;
        }

        public override void AttemptPurchase(PlayerIndex playerIndex)
        {
            base.AttemptPurchase(playerIndex);


            // In the tutorial, until the first Guardian is bought, any other ship fails with
            // NotEnoughCash and the Guardian hint is shown for GuardianDisplayTime.
            if (screen.ScreenManager.LocalGameData.GameMode == GameMode.Tutorial &&
               !screen.ScreenManager.LocalGameData.FirstTutorialGuardianPurchased &&
               !menuEntries[selectedMenuEntry].Name.Contains("Guardian"))
                        {
                                PurchaseFail(playerIndex, FailReason.NotEnoughCash);
                                CurrentGuardianTime = GuardianDisplayTime;
                                return;
                        }
            else

            if (menuEntries[selectedMenuEntry].Maxed)
            {
                PurchaseFail(playerIndex, FailReason.None);
                return;
            }

            //Check to see if the ship is locked and attempt to purchase the active game if that is so, break if they fail
            if (menuEntries[selectedMenuEntry].Locked && !screen.ScreenManager.PurchaseGame(playerIndex,ref pf))
            {
                PurchaseFail(playerIndex, FailReason.None);
                return;
            }

            //Check if player has enough cash to pay for the item.
            if ((((screen.ScreenManager.LocalPlayerData.CurrentShipAttributes.ShipValue / 1f) + screen.ScreenManager.LocalPlayerData.CurrentCash) >= menuEntries[selectedMenuEntry].Cost) && !PurchaseFailed)
            {
                //Update player data with new equipment.
                Purchase(playerIndex);
                return;
            }
            else
            {
                //Not enough cash so do not purchase.
                PurchaseFail(playerIndex, FailReason.NotEnoughCash);
                return;
            }

        }

        public override void Purchase(PlayerIndex playerIndex)
        {
            // Charges only the difference. In the example above, 4500 - 3000 = 1500, so cash falls
            // from 2000 to 500, and a cheaper ship gives a refund.
            netCost = menuEntries[selectedMenuEntry].Cost - ((int)screen.ScreenManager.LocalPlayerData.CurrentShipAttributes.ShipValue / 1);
            screen.ScreenManager.LocalPlayerData.CurrentCash -= netCost;
                   
            //Update player data with new equipment.
            screen.ScreenManager.LocalPlayerData.CurrentShipAttributes = BuyLists.GetShipAttributes(menuEntries[selectedMenuEntry].Name);
            // Runs after the new attributes are set, so installation targets the new hull.
            screen.ScreenManager.LocalPlayerData.AutomaticInstall();


            // The first Guardian bought during the tutorial's Abaddon defense sets the flag and
            // exits the screen before base.Purchase runs.
            if (screen.ScreenManager.LocalGameData.GameMode == GameMode.Tutorial &&
                !screen.ScreenManager.LocalGameData.FirstTutorialGuardianPurchased &&
                screen.ScreenManager.LocalGameData.FirstTutorialAbaddonDefense)
                     if(BuyLists.GetShipAttributes(menuEntries[selectedMenuEntry].Name).Name.Contains("Guardian"))
                     {
                   
                              screen.ScreenManager.LocalGameData.FirstTutorialGuardianPurchased = true;
                              screen.ExitScreen();
                     }

            base.Purchase(playerIndex);
        }
    }
}
