/*
 * Lists the network phases a session can be in, from lobby to end game.
 */
namespace FunGame
{
    public enum CurrentNetworkState { InitialLobby, Gameplay, LevelTransition, EndGame, Loading }
}
