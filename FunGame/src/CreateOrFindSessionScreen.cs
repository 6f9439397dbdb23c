/*
 * Shows a three-entry menu for one network session type: create a session, search for sessions, or
 * go back. The create and find paths both pick the signed-in gamers, start an asynchronous network
 * call, and push a NetworkBusyScreen. When that screen raises OperationCompleted, the matching
 * completion handler ends the call and adds the next screen. A create leads to a LobbyScreen, a
 * search leads to a JoinSessionScreen, and an exception caught in any of these four handlers adds
 * a NetworkErrorScreen instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;

namespace FunGame
{
    class CreateOrFindSessionScreen : MenuScreen
    {
        
        /// <summary>
        /// Set once in the constructor, then reused for gamer selection, BeginCreate, BeginFind and
        /// the JoinSessionScreen, so all of them work on the same session type.
        /// </summary>
        NetworkSessionType sessionType;


        /// <summary>
        /// GetMenuTitle runs inside the base constructor call, so a session type other than
        /// PlayerMatch or SystemLink throws before any menu entry is built.
        /// </summary>
        public CreateOrFindSessionScreen(NetworkSessionType sessionType)
            : base(GetMenuTitle(sessionType), false)
        {
            this.sessionType = sessionType;

            MenuEntry createSessionMenuEntry = new MenuEntry(Resources.CreateSession);
            MenuEntry findSessionsMenuEntry = new MenuEntry(Resources.FindSessions);
            MenuEntry backMenuEntry = new MenuEntry(Resources.Back);

            createSessionMenuEntry.Selected += CreateSessionMenuEntrySelected;
            findSessionsMenuEntry.Selected += FindSessionsMenuEntrySelected;
            // Back reuses the cancel handler, so it takes the same route back to the multiplayer
            // menu.
            backMenuEntry.Selected += OnCancel;

            this.MenuEntries.Add(createSessionMenuEntry);
            this.MenuEntries.Add(findSessionsMenuEntry);
            this.MenuEntries.Add(backMenuEntry);

            Centered = true;
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The multiplayer menu is added before the base cancel handling runs.
            this.ScreenManager.AddScreen(new MultiplayerMenuScreen(), playerIndex);

            base.OnCancel(playerIndex);
        }

        static string GetMenuTitle(NetworkSessionType sessionType)
        {
            switch (sessionType)
            {
                case NetworkSessionType.PlayerMatch:
                    return Resources.PlayerMatch;

                case NetworkSessionType.SystemLink:
                    return Resources.SystemLink;
            }

            // Only PlayerMatch and SystemLink have titles; any other value ends here.
            throw new NotSupportedException();
        }

        void CreateSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Validate that we can create a session using the selected SignedInGamers.
            // Show UI to ask the SignedInGamer to pick a profile, if needed.
            // Once the selected SignedInGamer(s) is/are cleared for use
            // we can create a NetworkSession.
            try
            {
                // ControllingPlayer.Value throws if no controlling player is set, and that
                // exception is caught below and shown as a network error.
                IEnumerable<SignedInGamer> selectedSignedInGamers =
                NetworkSessionComponent.ChooseGamers(
                sessionType, this.ControllingPlayer.Value);

                // The advertised properties start the session in the initial lobby state, at the
                // local current level, in Survival mode.
                NetworkSessionProperties networkSessionProperties = new NetworkSessionProperties();
                networkSessionProperties[(int)SessionProperty.CurrentNetworkState] = (int)CurrentNetworkState.InitialLobby;
                networkSessionProperties[(int)SessionProperty.CurrentLevel] = this.ScreenManager.LocalGameData.CurrentLevel;
                networkSessionProperties[(int)SessionProperty.GameMode] = (int)GameMode.Survival;

                // The local game mode is set to Survival as well, so it matches the mode just put
                // into the session properties.
                this.ScreenManager.LocalGameData.GameMode = GameMode.Survival;

                // Allows at most 4 gamers with no private slots. No callback is passed, so
                // completion is reported only through the busy screen.
                IAsyncResult asyncResult = NetworkSession.BeginCreate(sessionType, selectedSignedInGamers, 4, 0, networkSessionProperties, null, null);

                NetworkBusyScreen networkBusyScreen = new NetworkBusyScreen(asyncResult);
                networkBusyScreen.OperationCompleted += CreateSessionOperationCompleted;

                this.ScreenManager.AddScreen(networkBusyScreen, ControllingPlayer);

            }
            catch (Exception exception)
            {
                NetworkErrorScreen nes = new NetworkErrorScreen(exception);

                this.ScreenManager.AddScreen(nes, ControllingPlayer);
            }
        }

        /// <summary>
        /// EndCreate rethrows any failure from the asynchronous create, so the whole handler sits
        /// in a try block.
        /// </summary>
        void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            // NetworkSession.BeginCreate / NetworkSession.Create might throw.
            
            try
            {
                NetworkSession session = NetworkSession.EndCreate(e.AsyncResult);
                
                // The session is handed to NetworkSessionComponent before its join-in-progress and
                // host-migration flags are set.
                NetworkSessionComponent.Create(ScreenManager, session);

                // Allow users to join in-progress game sessions.
                session.AllowJoinInProgress = true;

                // Enable host migration, so we can keep playing even if the session host leaves.
                session.AllowHostMigration = true;

                // Make a LobbyScreen, wait for other users to join.
                this.ScreenManager.AddScreen(new LobbyScreen(session), null);
            }
            catch (Exception exception)
            {
                NetworkErrorScreen nes = new NetworkErrorScreen(exception);
                this.ScreenManager.AddScreen(nes, this.ControllingPlayer);
           }
        }

        void FindSessionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Validate that we can create a session using the selected SignedInGamers.
            // Show UI to ask the SignedInGamer to pick a profile, if needed.
            // Once the selected SignedInGamer(s) is/are cleared for use
            // we can create a NetworkSession.
            try
            {
                IEnumerable<SignedInGamer> selectedSignedInGamers =
                    NetworkSessionComponent.ChooseGamers(
                        sessionType, this.ControllingPlayer.Value);

                // Passing null for the search properties means the search is not filtered by
                // session properties.
                IAsyncResult asyncResult = NetworkSession.BeginFind(
                    sessionType, selectedSignedInGamers, null, null, null);

                NetworkBusyScreen networkBusyScreen =
                    new NetworkBusyScreen(asyncResult);

                networkBusyScreen.OperationCompleted +=
                    FindSessionsOperationCompleted;

                this.ScreenManager.AddScreen(networkBusyScreen, ControllingPlayer);

            }
            catch (Exception exception)
            {
                NetworkErrorScreen nes = new NetworkErrorScreen(exception);

                this.ScreenManager.AddScreen(nes, ControllingPlayer);
            }
        }

        void FindSessionsOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            // Both branches assign screen, so a single AddScreen call shows either the results or
            // the error.
            GameScreen screen;

            try
            {
                AvailableNetworkSessionCollection availableSessions =
                    NetworkSession.EndFind(e.AsyncResult);

                screen = new JoinSessionScreen(availableSessions, this.sessionType);
            }
            catch (Exception exception)
            {
                screen = new NetworkErrorScreen(exception);
            }
            this.ScreenManager.AddScreen(screen, ControllingPlayer);
        }

   

    }
}
