using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;

namespace FunGame
{
	/// <summary>
	/// The multiplayer menu screen prompts the user to choose
	/// between LIVE and system link sessions
	/// </summary>
	class MultiplayerMenuScreen : MenuScreen
	{
		#region Initialization



		/// <summary>
		/// Constructor fills in the menu contents.
		/// </summary>
		public MultiplayerMenuScreen()
			: base(Resources.MainMenu, false)
		{

			// Flesh out the menu entries.

			// Add entries for each of the available session types.

			MenuEntry systemLinkMenuEntry = new MenuEntry("SYSTEM LINK");
			// Entries are added LIVE first, so index 1 below is SYSTEM LINK.
			MenuEntry liveMenuEntry = new MenuEntry("LIVE");

			systemLinkMenuEntry.Selected += SystemLinkMenuEntrySelected;
			liveMenuEntry.Selected += LiveMenuEntrySelected;

			MenuEntries.Add(liveMenuEntry);
			MenuEntries.Add(systemLinkMenuEntry);

			displayTitle = false;
			Centered = true;
		}

		/// <summary>
		/// Load graphics content for the menu.
		/// </summary>
		public override void LoadContent()
		{
			ContentManager content = new ContentManager(ScreenManager.Game.Services, "Content");

			ScreenManager.AudioManager.PlaySong("AbaddonTitle", true);

			if (ScreenManager.IsTrialMode)
			{
				// In trial mode only system link is disabled; LIVE stays open.
				MenuEntries[1].Disabled = true;
			}

			base.LoadContent();
		}

		void SystemLinkMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			CreateOrFindSession(NetworkSessionType.SystemLink, e.PlayerIndex);
		}

		void LiveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			CreateOrFindSession(NetworkSessionType.PlayerMatch, e.PlayerIndex);
		}

		/// <summary>
		/// Helper method shared by the two MenuEntrySelected handlers.
		/// </summary>
		void CreateOrFindSession(NetworkSessionType sessionType,
													 PlayerIndex playerIndex)
		{
			// Go to profile signin menu
			var ProfileScreen = new ProfileSignInScreen(sessionType);
			// The session screen is created only after sign-in succeeds, and this menu exits then
			// rather than when the sign-in screen opens.
			ProfileScreen.ProfileSignedIn += delegate
			{
				
				GameScreen createOrFindScreen =
					  new CreateOrFindSessionScreen(sessionType);

				ScreenManager.AddScreen(createOrFindScreen, playerIndex);

				// Exit this screen because we don't want to come back here.
				ExitScreen();
			};
			ScreenManager.AddScreen(ProfileScreen, playerIndex);
			
		}


		/// <summary>
		/// When the user cancels the multiplayer menu, ie. hits escape/B,
		/// it returns to the main menu screen again.
		/// </summary>
		protected override void OnCancel(PlayerIndex playerIndex)
		{
			ExitScreen();

			// Cancel replaces this screen with a new main menu instead of revealing one beneath
			// it.
			ScreenManager.AddScreen(new MainMenuScreen(), null);
		}


		#endregion
	}
}
