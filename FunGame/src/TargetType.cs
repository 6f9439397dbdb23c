/*
 * Lists the purposes a target can serve: move, attack, flee, defend, or formation.
 */
namespace FunGame
{
    public enum TargetType
    {
        Move,
        Attack,
        Flee,
        Defend,
        Formation
    }
}
