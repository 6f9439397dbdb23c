#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FunGame
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Fields
        /// <summary>
        /// Null means single-player. It decides the quit or leave entry, how dark the backdrop is,
        /// and whether the scores hint appears.
        /// </summary>
        NetworkSession networkSession;
        Player player;
        Vector2 abaddonOrigin;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(NetworkSession networkSession, Player player)
            : base(Resources.Paused, false)
        {
            this.networkSession = networkSession;
            this.player = player;
            // Half the logo size, used to center it in the viewport.
            abaddonOrigin = new Vector2(AbaddonContent.abaddon.Width, AbaddonContent.abaddon.Height) / 2f;

            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;
            Centered = true;
            // The menu vanishes at once when dismissed.
            TransitionOffTime = TimeSpan.FromSeconds(0.0f);

            // Create our menu entries.
            
            MenuEntry OptionMenuEntry = new MenuEntry("Options/Controls");
            OptionMenuEntry.Selected += OptionMenuEntrySelected;
            MenuEntries.Add(OptionMenuEntry);

            MenuEntry resumeGameMenuEntry = new MenuEntry(Resources.ResumeGame);
            // Resume goes through OnCancel, so the player is unpaused and input is regained just
            // as with cancel.
            resumeGameMenuEntry.Selected += OnCancel;
            
            MenuEntries.Add(resumeGameMenuEntry);
            
            // Single-player gets a confirmed quit. In a network session, leaving happens
            // immediately without confirmation.
            if (networkSession == null)
            {
                MenuEntry quitGameMenuEntry = new MenuEntry(Resources.QuitGame);
                quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
                MenuEntries.Add(quitGameMenuEntry);
            }
            else
            {
                string leaveSessionMenuEntryText = Resources.LeaveSession;

                MenuEntry leaveSessionMenuEntry =
                    new MenuEntry(leaveSessionMenuEntryText);
                leaveSessionMenuEntry.Selected += LeaveSessionMenuEntrySelected;
                MenuEntries.Add(leaveSessionMenuEntry);
            }

            // Move the first entry down from its default location.
            this.menuStartPosition = new Vector2(640, 260);
        }
        #endregion

        #region Handle Input
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // Back swaps this menu for the scores screen. base.HandleInput still runs afterwards.
            // In single-player there are no scores to show, so Back does nothing.
            if (networkSession != null && input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AddScreen(new ScoresScreen(networkSession), ControllingPlayer);
                this.ExitScreen();
            }
            base.HandleInput(input);
        }
        #endregion

        #region Handle Cancel
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            //Force garbage collection to repair joint weirdness
            GC.Collect();

            // The base closes the screen before the player is unpaused. player may be null.
            base.OnCancel(playerIndex);
            if (player != null)
                player.UnPause();

            XInputHelper.XGamePad.RegainInput();
        }
        #endregion

        #region Quit Game Message

        /// <summary>
        /// Handler for when the user has chosen to quit the game.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(
                Resources.ConfirmQuitGame);
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the user has chosen to quit this session.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Only raises the save request. It is not cleared here before the main menu loads.
            if (ScreenManager.GameSaveRequested == false)
                ScreenManager.GameSaveRequested = true;
            LoadingScreen.Load(ScreenManager, false, null, false, new BackgroundScreen(), new MainMenuScreen());

        }

        #endregion

        #region Return To Lobby Menu Handler

        /// <summary>
        /// Event handler for when the host has chosen to end the session
        /// and return everyone to the lobby.
        /// </summary>
        void ReturnToLobbyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (networkSession.SessionState == NetworkSessionState.Playing)
                networkSession.EndGame();
        }

        #endregion

        #region Leave Session Menu Handler
        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to leave this session" confirmation menu.
        /// </summary>
        void LeaveSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Leaves on behalf of the player who chose the entry.
            NetworkSessionComponent.LeaveSession(ScreenManager, e.PlayerIndex);
        }
        #endregion

        #region Options Menu Handler
        void OptionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            OptionScreen optionsMenu = new OptionScreen(false);
            optionsMenu.UseMenuBox = false;
            ScreenManager.AddScreen(optionsMenu, e.PlayerIndex);
        }
        #endregion

        #region Draw

        /// <summary>
        /// Draws the pause menu screen.  This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the pause menu.
            if (networkSession == null)
            {
                // Single-player darkens by the full TransitionAlpha, while network play darkens by
                // only two thirds so the running game stays more visible.
                ScreenManager.FadeBackBufferToBlack(TransitionAlpha*3/3);
            }
            else
            {
                ScreenManager.FadeBackBufferToBlack(TransitionAlpha*2/3);
            }
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Color tinter = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha, TransitionAlpha);
            spriteBatch.Begin();

            Texture2D buttonPress = AbaddonContent.controller1;
            // Later checks win, and any other movement type keeps controller1.
            if (XInputHelper.XGamePad.CurrentStatus.CurrentMovementType == MovementType.SingleAxisRotation)
            {
                buttonPress = AbaddonContent.controller3;
            }
            if (XInputHelper.XGamePad.CurrentStatus.CurrentMovementType == MovementType.Independent)
            {
                buttonPress = AbaddonContent.controller2;
            }
            if (XInputHelper.XGamePad.CurrentStatus.CurrentMovementType == MovementType.PointAndThrust)
            {
                buttonPress = AbaddonContent.controller1;
            }

            Vector2 buttonPressOrigin = new Vector2(0, buttonPress.Width / 2);

            if (networkSession != null)
            {
                string returnString = "Press BACK to see multiplayer scores!";
                float backLength = (ScreenManager.SmallFont.MeasureString(returnString).X / 2f);
                // Centered on a fixed width of 1280 at y 624, independent of the viewport.
                spriteBatch.DrawString(ScreenManager.SmallFont, returnString, new Vector2((1280 / 2) - backLength, 624), tinter);
            }
            // Centers the logo in the viewport.
            Vector2 position = viewportSize / 2f - abaddonOrigin;
            spriteBatch.Draw(AbaddonContent.abaddon, position, tinter);
            spriteBatch.End();

            // Draw the menu.
            base.Draw(gameTime);
        }

        #endregion
    }
}
