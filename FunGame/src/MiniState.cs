/*
 * Gives the two behaviours a unit can follow: attack the nearest or hold formation.
 */
namespace FunGame
{
    public enum MiniState { AttackingNearest, HoldingFormation }
}
