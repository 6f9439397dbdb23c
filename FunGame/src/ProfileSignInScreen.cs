using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace FunGame
{
    /// <summary>
    /// Waits until the controlling player has a signed-in profile, then exits and raises
    /// ProfileSignedIn. The local profile serves every session type.
    /// </summary>
    class ProfileSignInScreen : GameScreen
    {
        public event EventHandler<EventArgs> ProfileSignedIn;

        public ProfileSignInScreen(NetworkSessionType sessionType)
        {
            IsPopup = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen, bool stillActive)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);

            if (!IsExiting && Gamer.SignedInGamers[ControllingPlayer.Value] != null)
            {
                // Exits first: a handler may rebuild the whole screen stack.
                ExitScreen();

                if (ProfileSignedIn != null)
                    ProfileSignedIn(this, EventArgs.Empty);
            }
        }
    }
}
