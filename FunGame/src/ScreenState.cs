/*
 * Tracks a screen's life cycle as it transitions on, stays active, transitions off, or is hidden.
 */
namespace FunGame
{
    public enum ScreenState { TransitionOn, Active, TransitionOff, Hidden }
}
