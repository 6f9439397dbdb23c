/*
 * Shows the game's first menu and sends the player on to the other screens. The constructor
 * creates seven entries and wires their Selected events, and LoadContent adds them to MenuEntries.
 * The handlers for skirmish, multiplayer and credits exit this screen and add the next one. The
 * options and campaign handlers also exit it, while the pilot profile handler adds its screen
 * without exiting. Some handlers reset or flag ScreenManager data first. Update keeps the title
 * song playing. In trial mode Draw overlays a purchase prompt. HandleInput turns an X press into a
 * marketplace visit, or into a message explaining why buying is not possible.
 */
using System;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using FunGame;

namespace FunGame
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields

        private PurchaseFailure pf;
        /// <summary>
        /// A millisecond countdown that Update lowers by the elapsed time while it is zero or
        /// above; starting at -1 means it does not run.
        /// </summary>
        int insufficientPrivelages = -1;
        // MenuEntries
        MenuEntry campaignMenuEntry;
        MenuEntry singlePlayerMenuEntry;
        MenuEntry multiplayerMenuEntry;
        MenuEntry powerOrbsEntry;
        MenuEntry optionsEntry;
        MenuEntry creditMenuEntry;
        MenuEntry exitMenuEntry;
        #endregion
        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen() : base("Main Menu", false)
        {

            // The entries are only created here; LoadContent adds them to MenuEntries, and the
            // order it uses sets their order in the list.
            campaignMenuEntry = new MenuEntry("CAMPAIGN");
            singlePlayerMenuEntry = new MenuEntry("SKIRMISH MODES");
            multiplayerMenuEntry = new MenuEntry("MULTIPLAYER");
            powerOrbsEntry = new MenuEntry("PILOT PROFILE");
            optionsEntry = new MenuEntry("OPTIONS");
            creditMenuEntry = new MenuEntry("CREDITS");
            exitMenuEntry = new MenuEntry("EXIT");
            campaignMenuEntry.Selected += CampaignMenuEntrySelected;
            singlePlayerMenuEntry.Selected += SinglePlayerMenuEntrySelected;
            multiplayerMenuEntry.Selected += MultiplayerMenuEntrySelected;
            // Choosing EXIT goes through OnCancel, so it shows the same exit confirmation as
            // cancelling the menu.
            exitMenuEntry.Selected += OnCancel;
            powerOrbsEntry.Selected += PowerOrbMenuEntrySelected;
            optionsEntry.Selected += OptionMenuEntrySelected;
            creditMenuEntry.Selected += CreditMenuEntrySelected;

            // The menu is drawn without its title and with its entries centered.
            this.displayTitle = false;
            this.Centered= true;
        }


        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            // The flag is raised on every LoadContent call, that is, each time a new main menu is
            // loaded.
            ScreenManager.GameLoadRequested = true;
            MenuEntries.Add(campaignMenuEntry);
            MenuEntries.Add(singlePlayerMenuEntry);
            MenuEntries.Add(multiplayerMenuEntry);
            MenuEntries.Add(powerOrbsEntry);
            MenuEntries.Add(optionsEntry);
            MenuEntries.Add(creditMenuEntry);
            MenuEntries.Add(exitMenuEntry);
            // The base class loads its content only after all seven entries are in MenuEntries.
            base.LoadContent();
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            if (insufficientPrivelages >= 0)
            {
                insufficientPrivelages -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);

            // The song is only started when nothing is playing or a different song is playing, so
            // it is not restarted on every frame.
            if (ScreenManager.AudioManager.CurrentSong == null || ScreenManager.AudioManager.CurrentSong != "AbaddonTitle")
            {
                ScreenManager.AudioManager.PlaySong("AbaddonTitle", true);
            }
        }

        /// <summary>
        /// Draws the main menu screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // A separate Begin/End pair after base.Draw draws the trial prompt on top of the menu.
            ScreenManager.SpriteBatch.Begin();
            if (ScreenManager.IsTrialMode)
            {
                // The label and the button picture are rebuilt on every frame while in trial mode.
                TabMenuLabel purchaseLabel = new TabMenuLabel(Color.Black, "Purchase:", 0, this);
                // The label sits at (665, 624). The X button is placed 5 pixels past the label's
                // measured width and 16 pixels higher.
                purchaseLabel.Position = new Vector2(665, 26 * 24);
                purchaseLabel.Draw(gameTime);
                TabMenuPicture xbutton = new TabMenuPicture(new Vector2(32, 32), 0, this);
                xbutton.Texture = AbaddonContent.X;
                xbutton.Position = purchaseLabel.Position + new Vector2(purchaseLabel.GetWidth(this) + 5, -16);
                xbutton.Draw(gameTime);
            }
            ScreenManager.SpriteBatch.End();
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Event handler for when the Single Player menu entry is selected.
        /// </summary>
        void SinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Player data is reset before the skirmish menu opens.
            ScreenManager.ResetData();
            ExitScreen();
            ScreenManager.AddScreen(new SinglePlayerMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();

            OptionScreen screen = new OptionScreen(true);
            screen.UseMenuBox = false;
            ScreenManager.AddScreen(screen, e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Pilot Profile menu entry is selected.
        /// </summary>
        void PowerOrbMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The profile screen is built before ResetData runs, using the gamer signed in at
            // SelectedPlayer and the current LocalPlayerData object. This handler does not call
            // ExitScreen.
            PilotProfileScreen p = new PilotProfileScreen(Gamer.SignedInGamers[ScreenManager.SelectedPlayer.Value], ScreenManager.LocalPlayerData);
            ScreenManager.ResetData();
            ScreenManager.AddScreen(p, e.PlayerIndex);
        }

        void MultiplayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Unlike the skirmish handler, this one adds the next screen before exiting this one.
            ScreenManager.ResetData();
            ScreenManager.AddScreen(new MultiplayerMenuScreen(), e.PlayerIndex);
            ExitScreen();

        }
        void CampaignMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The campaign path raises CampaignLoadRequest and does not call ResetData, unlike the
            // skirmish, multiplayer and profile handlers.
            ScreenManager.CampaignLoadRequest = true;
            ScreenManager.AddScreen(new CampaignMenuScreen(), e.PlayerIndex);
            ExitScreen();

        }
        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the sample.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The game only exits if the player accepts the message box; declining leaves the menu
            // in place.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(Resources.ConfirmExitSample);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Ends the game.
            ScreenManager.Game.Exit();
        }

        private void CreditMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
            ScreenManager.AddScreen(new CreditScreen(), e.PlayerIndex);
        }
        private void PurchaseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }

        public override void HandleInput(InputState input)
        {
            
            PlayerIndex pi;
            // pi receives the index of the player who pressed X, checked against
            // ControllingPlayer.
            if(input.IsNewButtonPress(Buttons.X, ControllingPlayer, out pi))
            {
                PurchaseFailure failure = PurchaseFailure.None;

                // CanPlayerBuyGame fills in failure. Failures other than NotSignedIn and
                // Privileges show no message.
                if (pi.CanPlayerBuyGame(ref failure))
                {
                    Guide.ShowMarketplace(pi);

                }
                else if (failure == PurchaseFailure.NotSignedIn)
                {
                    ScreenManager.AddScreen(new MessageBoxScreen("Please sign in first!"), pi);


                }
                else if (failure == PurchaseFailure.Privileges)
                {

                    ScreenManager.AddScreen(new MessageBoxScreen("This controller has insufficient privileges to purchase game!"), pi);
                }

            }
            // The base class handles input after the X check, so normal menu navigation still runs
            // on the same frame.
            base.HandleInput(input);

        }
        #endregion
    }
}
