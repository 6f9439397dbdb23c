/*
 * Names the three choices, source, target or current, for cancelling a fade.
 */
namespace FunGame
{
    public enum FadeCancelOptions { Source, Target, Current }
}
