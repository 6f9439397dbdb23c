/*
 * Tracks the HUD's visibility: fully off, fully on, or moving between the two.
 */
namespace FunGame
{
    public enum HudTransitionState { Off, On, TransitionOff, TransitionOn }
}
