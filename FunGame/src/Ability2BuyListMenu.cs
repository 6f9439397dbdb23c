/*
 * Runs the shop list for the player's second ability slot. PopulateEntries lists the abilities
 * offered for the current level and game mode. It leaves out whatever sits in either ability slot,
 * as well as None and Afterburner. In trial mode it locks the Invuln and Augmentation entries.
 * AttemptPurchase checks locks, tutorial restrictions and funds before calling Purchase. Purchase
 * trades in the currently equipped Ability2, so its cost counts toward the new one.
 */
using System;
using Microsoft.Xna.Framework;

namespace FunGame
{
	class Ability2BuyListMenu : BuyListMenu
	{

		public Ability2BuyListMenu(int index, GameScreen screen) : base(index, screen, "Ability2") { }

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);	
		}

		public override void PopulateEntries()
		{
			base.PopulateEntries();


			foreach (AbilityType type in Abilities.GetAbilityBuyList(screen.ScreenManager.LocalGameData.CurrentLevel, screen.ScreenManager.LocalGameData.GameMode))
			{
				string name = Abilities.GetAbilityName(type);

				// Entries are compared by display name, so an ability already held in slot 1 or
				// slot 2 never shows up as a choice.
				if (name != Abilities.GetAbilityName(screen.ScreenManager.LocalPlayerData.Ability1)
					&& name != Abilities.GetAbilityName(screen.ScreenManager.LocalPlayerData.Ability2)
					&& type != AbilityType.None
					&& type != AbilityType.Afterburner)
				{
					BuyListEntry entry = new BuyListEntry(name, name, Abilities.GetAbilityCost(type), 0, screen);
					entry.BuyListType = BuyListType.Ability2;

					if (name.Contains("Invuln") || name.Contains("Augmentation"))
					{
						if (screen.ScreenManager.IsTrialMode)
						{
							entry.Locked = true;
						}
					}

					menuEntries.Add(entry);
				}
			}

			// Set after the entries are built so the base list can mark the equipped ability.
			currentlyEquipped = Abilities.GetAbilityName(screen.ScreenManager.LocalPlayerData.Ability2);
		}

		public override void Draw(GameTime gameTime)
		{
			buyPicture.Texture = Icons.GetAbilityIconTexture(Abilities.GetAbilityType(menuEntries[selectedMenuEntry].Name));
			buyPicture.Size = new Vector2(100, 100);

			base.Draw(gameTime);
			desLabel.Position = descriptionPosition;
			desLabel.Draw(gameTime);
		}

		public override void GetSpecs()
		{
			base.GetSpecs();

			Abilities.GetSpecifications(Abilities.GetAbilityType(menuEntries[selectedMenuEntry].Name), screen.ScreenManager.LocalPlayerData.Ability2, specNames, floatSpecValues, specDiffs, specUnits);

			desLabel.LabelString = Abilities.GetAbilityDescription(Abilities.GetAbilityType(menuEntries[selectedMenuEntry].Name));
			desLabel.LineWidth = 400;
		}

		public override void AttemptPurchase(PlayerIndex playerIndex)
		{
			base.AttemptPurchase(playerIndex);

			// A locked entry can only go through if PurchaseGame succeeds; otherwise the purchase
			// fails with the NotEnoughCash reason.
			if (menuEntries[selectedMenuEntry].Locked && !screen.ScreenManager.PurchaseGame(playerIndex, ref pf))
			{
				PurchaseFail(playerIndex, FailReason.NotEnoughCash);
				return;
			}

			if (screen.ScreenManager.LocalGameData.GameMode == GameMode.Tutorial)
			{
				// Until the first tutorial guardian has been bought, only entries whose name
				// contains "Guardian" can be purchased; others fail and start the guardian hint
				// timer.
				if(!screen.ScreenManager.LocalGameData.FirstTutorialGuardianPurchased && !menuEntries[selectedMenuEntry].Name.Contains("Guardian"))
				{
					PurchaseFail(playerIndex, FailReason.NotEnoughCash);
					CurrentGuardianTime = GuardianDisplayTime;

					return;
				}
			}

			// The current ability's cost is credited as a trade-in: with Ability2 costing 300,
			// cash 500 and an entry costing 700, 800 >= 700 so the purchase goes ahead.
			if (Abilities.GetAbilityCost(screen.ScreenManager.LocalPlayerData.Ability2) / 1 + screen.ScreenManager.LocalPlayerData.CurrentCash >= menuEntries[selectedMenuEntry].Cost && !PurchaseFailed)
			{
				Purchase(playerIndex);
			}
			else
			{
				PurchaseFail(playerIndex, FailReason.NotEnoughCash);
			}


		}

		public override void Purchase(PlayerIndex playerIndex)
		{
			// Continuing the example, netCost is 700 - 300 = 400 and cash drops to 100; a cheaper
			// entry gives a negative netCost, which adds cash back.
			netCost = menuEntries[selectedMenuEntry].Cost - Abilities.GetAbilityCost(screen.ScreenManager.LocalPlayerData.Ability2) / 1;

			screen.ScreenManager.LocalPlayerData.CurrentCash -= netCost;

			screen.ScreenManager.LocalPlayerData.Ability2 = Abilities.GetAbilityType(menuEntries[selectedMenuEntry].Name);
			// Ability2 is assigned before the base Purchase runs.
			base.Purchase(playerIndex);
		}
	}
}
