using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace FunGame
{
    /// <summary>
    /// Keeps the network session updated each frame and registers it in Game.Services, where the
    /// loading screens look it up. It takes itself and the session out again once the session has
    /// ended.
    /// </summary>
    class NetworkSessionComponent : GameComponent
    {
        NetworkSession networkSession;

        NetworkSessionComponent(Game game, NetworkSession networkSession)
            : base(game)
        {
            this.networkSession = networkSession;
        }

        public static void Create(ScreenManager screenManager, NetworkSession networkSession)
        {
            Game game = screenManager.Game;

            game.Services.AddService(typeof(NetworkSession), networkSession);
            game.Components.Add(new NetworkSessionComponent(game, networkSession));
        }

        public override void Update(GameTime gameTime)
        {
            if (networkSession.SessionState == NetworkSessionState.Ended)
            {
                Game.Components.Remove(this);
                Game.Services.RemoveService(typeof(NetworkSession));
            }
            else
            {
                networkSession.Update();
            }
        }

        /// <summary>
        /// The gamers who take part in a session the player creates or finds: the player's own
        /// signed-in profile.
        /// </summary>
        public static IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            return new SignedInGamer[] { Gamer.SignedInGamers[playerIndex] };
        }

        /// <summary>
        /// Leaves the session at once and goes back to the main menu.
        /// </summary>
        public static void LeaveSession(ScreenManager screenManager, PlayerIndex playerIndex)
        {
            NetworkSession session = (NetworkSession)screenManager.Game.Services.GetService(typeof(NetworkSession));

            if (session != null)
                session.Dispose();

            LoadingScreen.Load(screenManager, false, playerIndex, false, new BackgroundScreen(), new MainMenuScreen());
        }

        /// <summary>
        /// Joins the session of an accepted invite and opens its lobby.
        /// </summary>
        public static void InviteAccepted(ScreenManager screenManager, InviteAcceptedEventArgs e)
        {
            screenManager.JoinedGameInProgress = false;

            try
            {
                NetworkSession session = NetworkSession.JoinInvited(ChooseGamers(NetworkSessionType.PlayerMatch, screenManager.SelectedPlayer.Value));

                Create(screenManager, session);

                LoadingScreen.Load(screenManager, false, null, false, new BackgroundScreen(), new LobbyScreen(session));
            }
            catch (Exception exception)
            {
                screenManager.AddScreen(new NetworkErrorScreen(exception), null);
            }
        }
    }
}
