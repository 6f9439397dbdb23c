/*
 * Gives why a purchase failed: no reason, missing privileges, or not signed in.
 */
namespace FunGame
{
    public enum PurchaseFailure { None, Privileges, NotSignedIn }
}
