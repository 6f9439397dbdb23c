/*
 * Chooses whether time is measured per scene or on a global clock.
 */
namespace FunGame
{
    public enum TimeType { Scene, Global }
}
