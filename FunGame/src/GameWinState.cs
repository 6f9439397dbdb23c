/*
 * Records how a game ended, as either a win or a loss.
 */
namespace FunGame
{
    public enum GameWinState { Win, Lose }
}
