using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using FunGame;

namespace FunGame
{
	/// <summary>
	/// The single player menu screen prompts the user to choose
	/// between Survival, Intercept, Assault and Practice modes
	/// </summary>
	class SinglePlayerMenuScreen : MenuScreen
	{
		MenuEntry tutorialEntry;
		MenuEntry assaultEntry;
		MenuEntry survivalEntry;
		MenuEntry ambushEntry;
		MenuEntry practiceEntry;

		Texture2D frameTexture;
		Texture2D backgroundTexture;
		Vector2 framePosition = new Vector2(63, 72);
		Vector2 modeOffset = new Vector2(58, 176);

		#region Initialization



		/// <summary>
		/// Constructor fills in the menu contents.
		/// </summary>
		public SinglePlayerMenuScreen()
			: base(Resources.MainMenu, false)
		{
			// Flesh out the menu entries.

			// Add entries for each of the available modes.
			
			tutorialEntry = new MenuEntry("TUTORIAL");
			assaultEntry = new MenuEntry("ASSAULT");
			survivalEntry = new MenuEntry("SURVIVAL");
			ambushEntry = new MenuEntry("INTERCEPT");
			practiceEntry = new MenuEntry("PRACTICE");

			tutorialEntry.Selected += TutorialEntrySelected;
			assaultEntry.Selected += AssaultEntrySelected;
			survivalEntry.Selected += SurvivalEntrySelected;
			ambushEntry.Selected += AmbushEntrySelected;
			practiceEntry.Selected += PracticeEntrySelected;

			// The tutorial entry has a handler but is not added, so it cannot be selected from
			// this menu.
			MenuEntries.Add(survivalEntry);
			MenuEntries.Add(ambushEntry);
			MenuEntries.Add(assaultEntry);
			MenuEntries.Add(practiceEntry);

			displayTitle = false;
			Centered = true;
		}

		/// <summary>
		/// Load graphics content for the menu.
		/// </summary>
		public override void LoadContent()
		{
			// Presence is set only when a controlling player exists and is signed in.
			var player = ControllingPlayer;

			if( player.HasValue)
			{
				SignedInGamer signInGamer = Gamer.SignedInGamers[ControllingPlayer.Value];

				if (signInGamer != null)
				{
					signInGamer.Presence.PresenceMode = GamerPresenceMode.SinglePlayer;
				}
			}


			if (ScreenManager.IsTrialMode)
			{
				// In trial mode practice and assault are disabled; survival and intercept stay
				// open.
				practiceEntry.Disabled = true;
				assaultEntry.Disabled = true;
			}

			var content = ScreenManager.Game.Content;
			frameTexture = content.Load<Texture2D>("Images/lobbyFrame");
			backgroundTexture = content.Load<Texture2D>("Images/lobbyBackground");

			

			base.LoadContent();
		}

		#endregion
		#region Draw

		private Color FadeAlphaDuringTransition(Color color)
		{
			// Modify the alpha to fade text out during transitions.
			return new Color(color.R, color.G, color.B, TransitionAlpha);
		}

		/// <summary>
		/// Draws the main menu screen.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

			spriteBatch.Begin();
			Color drawColor = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha, TransitionAlpha);

			// Survival is the fallback; the selected mode is found by comparing entry text, so
			// entry labels must stay unique.
			GameMode mode = GameMode.Survival;

			if (MenuEntries[CurrentSelection].Text == assaultEntry.Text)
			{
				mode = GameMode.Assault;
			}
			if (MenuEntries[CurrentSelection].Text == practiceEntry.Text)
			{
				mode = GameMode.Practice;
			}
			if (MenuEntries[CurrentSelection].Text == ambushEntry.Text)
			{
				mode = GameMode.Intercept;
			}

			spriteBatch.Draw(backgroundTexture, ScreenManager.centerOfScreen, null, FadeAlphaDuringTransition(Color.White), 0, new Vector2(backgroundTexture.Width / 2, backgroundTexture.Height / 2), 1f, SpriteEffects.None, 0);
			// The mode image uses fixed alpha 212 but never gets more opaque than the current
			// transition.
			Color modeColor = new Color((byte)255, (byte)255, (byte)255, (byte)212);
			modeColor.A = Math.Min(modeColor.A, TransitionAlpha);

			Texture2D modeTexture = AbaddonContent.GetModeTexture(mode);

			spriteBatch.Draw(modeTexture, framePosition + modeOffset, null, modeColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);

			spriteBatch.Draw(frameTexture, framePosition, null, FadeAlphaDuringTransition(Color.White), 0, Vector2.Zero, 1f, SpriteEffects.None, 0.5f);

			spriteBatch.DrawString(ScreenManager.MediumFont, "Mode: " + mode.ToString(), framePosition + new Vector2(26, 26), FadeAlphaDuringTransition(Color.White));
			
			TabMenuLabel label = new TabMenuLabel(FadeAlphaDuringTransition(Color.White), ScreenManager.LocalGameData.GetModeDescription(mode), 0, this);
			label.Color = FadeAlphaDuringTransition(Color.White);
			label.Position = framePosition + new Vector2(26, 78);
			label.LineWidth = 400;

			label.Draw(gameTime);

			// Practice has no record to show.
			if( mode != GameMode.Practice)
			{
				string modeTimeString = "Best Score: ";

				if (mode == GameMode.Survival)
					modeTimeString = "Longest Survival: ";
				if (mode == GameMode.Assault)
					modeTimeString = "Quickest Assault: ";

				string longest_time = modeTimeString + ScreenManager.LocalPlayerData.BestScoreString(mode, false);

				Vector2 adjust = Vector2.Zero;

				spriteBatch.DrawString(ScreenManager.MediumFont, longest_time,  new Vector2(128, 524) - adjust + new Vector2(0, 6), FadeAlphaDuringTransition(Color.White));
			}

			// The batch must be closed before base.Draw, which draws the menu entries.
			ScreenManager.SpriteBatch.End();

			// Draw each menu entry in turn.
			
			base.Draw(gameTime);

		}


		#endregion
		/// <summary>
		/// Event handler for when the Tutorial menu entry is selected.
		/// </summary>
		void TutorialEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.LocalGameData.GameMode = GameMode.Tutorial;

			// Every mode handler follows the same pattern: set the mode, build the gameplay
			// screen, and start it only when the player accepts the loading-finished screen.
			var gameplayScreen = new GameplayScreen(null, false);

			// Create a handler for when the info menu is exited
			LoadingFinishedScreen infoScreen = new LoadingFinishedScreen("Press any button to continue", true);

			// Gameplay starts from Accepted, which the info screen raises on the first face or
			// Start button press.
			infoScreen.Accepted += gameplayScreen.BeginGamePlay;

			LoadingScreen.Load(ScreenManager, true, e.PlayerIndex,false, gameplayScreen, infoScreen);
		}

		void AssaultEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.LocalGameData.GameMode = GameMode.Assault;

			var gameplayScreen = new GameplayScreen(null, false);

			// Create a handler for when the info menu is exited
			LoadingFinishedScreen infoScreen = new LoadingFinishedScreen("Press any button to continue", true);

			infoScreen.Accepted += gameplayScreen.BeginGamePlay;

			LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, false, gameplayScreen, infoScreen);
		}

		void SurvivalEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.LocalGameData.GameMode = GameMode.Survival;

			var gameplayScreen = new GameplayScreen(null, false);

			// Create a handler for when the info menu is exited
			LoadingFinishedScreen infoScreen = new LoadingFinishedScreen("Press any button to continue", true);

			infoScreen.Accepted += gameplayScreen.BeginGamePlay;

			LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, false, gameplayScreen, infoScreen);
		}

		void AmbushEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.LocalGameData.GameMode = GameMode.Intercept;

			var gameplayScreen = new GameplayScreen(null, false);

			// Create a handler for when the info menu is exited
			LoadingFinishedScreen infoScreen = new LoadingFinishedScreen("Press any button to continue", true);

			infoScreen.Accepted += gameplayScreen.BeginGamePlay;

			LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, false, gameplayScreen, infoScreen);
		}

		void PracticeEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.LocalGameData.GameMode = GameMode.Practice;

			var gameplayScreen = new GameplayScreen(null, false);

			// Create a handler for when the info menu is exited
			LoadingFinishedScreen infoScreen = new LoadingFinishedScreen("Press any button to continue", true);

			infoScreen.Accepted += gameplayScreen.BeginGamePlay;

			LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, false, gameplayScreen, infoScreen);
		}

		/// <summary>
		/// When the user cancels the single player menu, ie. hits escape/B,
		/// it returns to the main menu screen again.
		/// </summary>
		protected override void OnCancel(PlayerIndex playerIndex)
		{
			ExitScreen();

			ScreenManager.AddScreen(new MainMenuScreen(), null);
		}


	}
}
