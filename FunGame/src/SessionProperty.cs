/*
 * Names the session values that can be read or set, such as the level and the mode.
 */
namespace FunGame
{
    public enum SessionProperty { CurrentNetworkState, CurrentLevel, GameMode, GameWinState }
}
