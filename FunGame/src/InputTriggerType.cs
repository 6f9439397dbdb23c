/*
 * Says whether an input fires when pressed, when released, or while held.
 */
namespace FunGame
{
    public enum InputTriggerType { Pressed, Released, Held }
}
