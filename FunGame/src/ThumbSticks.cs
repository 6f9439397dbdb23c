/*
 * Picks either the left or the right thumbstick of a gamepad.
 */
namespace FunGame
{
    public enum ThumbSticks { Left, Right }
}
