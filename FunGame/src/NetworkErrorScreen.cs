using System;

namespace FunGame
{
    /// <summary>
    /// A message box that tells of a network operation that failed.
    /// </summary>
    class NetworkErrorScreen : MessageBoxScreen
    {
        public NetworkErrorScreen(Exception exception)
            : base("Network error: " + exception.Message)
        {
        }
    }
}
