/*
 * Holds the fixed text of the menu and network screens as compile-time constants. Each use is
 * compiled in as the literal, so changing a value means rebuilding every assembly that uses it.
 */
namespace FunGame
{
    /// <summary>
    /// Menu titles, menu entries and messages of the menu and network screens.
    /// </summary>
    static class Resources
    {
        public const string Back = "BACK";
        public const string ConfirmExitSample = "Are you sure you want to exit?";
        public const string ConfirmQuitGame = "Are you sure you want to quit this game?";
        public const string CreateSession = "CREATE SESSION";
        public const string FindSessions = "FIND SESSIONS";
        /// <summary>
        /// Begins with a space, so it can be joined straight onto other text without adding a
        /// separator.
        /// </summary>
        public const string HostSuffix = " (host)";
        public const string LeaveSession = "LEAVE SESSION";
        public const string Loading = "LOADING";
        public const string MainMenu = "MAIN MENU";
        public const string NetworkBusy = "NETWORKING";
        public const string Paused = "PAUSED";
        public const string PlayerMatch = "PLAYER MATCH";
        public const string QuitGame = "QUIT GAME";
        public const string ResumeGame = "RESUME GAME";
        public const string SystemLink = "SYSTEM LINK";
    }
}
