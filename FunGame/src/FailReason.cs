/*
 * Gives why an action failed: no reason, no hard points, or too little cash.
 */
namespace FunGame
{
    public enum FailReason { None, NoHardPoints, NotEnoughCash }
}
