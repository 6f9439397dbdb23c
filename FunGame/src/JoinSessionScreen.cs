/*
 * Builds one menu entry per found session, and choosing an entry starts an asynchronous join shown
 * on a busy screen. When the busy screen reports completion, the join is finished, the session is
 * registered with the game and the lobby opens. The calls run BeginJoin, then the busy screen's
 * OperationCompleted handler, then EndJoin. An exception at either end opens a network error
 * screen instead of the lobby.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace FunGame
{
    /// <summary>
    /// Lists the sessions that were found and joins the chosen one behind a busy screen, then opens
    /// the lobby.
    /// </summary>
    class JoinSessionScreen : MenuScreen
    {
        public JoinSessionScreen(AvailableNetworkSessionCollection availableSessions, NetworkSessionType sessionType)
            : base(Resources.FindSessions, false)
        {
            foreach (AvailableNetworkSession availableSession in availableSessions)
            {
                // Copied into a variable scoped to this iteration so that each anonymous delegate
                // captures its own session and not the loop variable.
                AvailableNetworkSession session = availableSession;
                // The label shows the host's gamertag and the gamer count over 4, for example
                // "Host  2/4".
                MenuEntry sessionMenuEntry = new MenuEntry(session.HostGamertag + "  " + session.CurrentGamerCount + "/4");
                sessionMenuEntry.Selected += delegate(object sender, PlayerIndexEventArgs e) { JoinSession(session); };
                MenuEntries.Add(sessionMenuEntry);
            }

            // The disabled entry only reports that the list is empty. The Back entry below is
            // still added in every case.
            if (availableSessions.Count == 0)
            {
                MenuEntry noSessionsMenuEntry = new MenuEntry("NO SESSIONS FOUND");
                noSessionsMenuEntry.Disabled = true;
                MenuEntries.Add(noSessionsMenuEntry);
            }

            MenuEntry backMenuEntry = new MenuEntry(Resources.Back);
            backMenuEntry.Selected += OnCancel;
            MenuEntries.Add(backMenuEntry);

            Centered = true;
        }

        void JoinSession(AvailableNetworkSession availableSession)
        {
            try
            {
                // BeginJoin can throw at once, before any busy screen exists, and the catch below
                // handles that case.
                IAsyncResult asyncResult = NetworkSession.BeginJoin(availableSession, null, null);

                NetworkBusyScreen networkBusyScreen = new NetworkBusyScreen(asyncResult);
                // The busy screen raises this event once the async result completes, and that
                // hands control to JoinSessionOperationCompleted.
                networkBusyScreen.OperationCompleted += JoinSessionOperationCompleted;

                ScreenManager.AddScreen(networkBusyScreen, ControllingPlayer);
            }
            catch (Exception exception)
            {
                ScreenManager.AddScreen(new NetworkErrorScreen(exception), ControllingPlayer);
            }
        }

        void JoinSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // EndJoin rethrows any failure from the asynchronous join, so a failed join ends
                // in the catch.
                NetworkSession session = NetworkSession.EndJoin(e.AsyncResult);

                // Registers the session as a service and adds the component that updates it each
                // frame, before the lobby starts to use it.
                NetworkSessionComponent.Create(ScreenManager, session);

                ScreenManager.AddScreen(new LobbyScreen(session), null);
            }
            catch (Exception exception)
            {
                ScreenManager.AddScreen(new NetworkErrorScreen(exception), ControllingPlayer);
            }
        }
    }
}
