/*
 * Lists the selectable game modes, from assault and survival to story and tutorial.
 */
namespace FunGame
{
    public enum GameMode { Assault, Survival, Intercept, Deathmatch, Practice, Story, Tutorial }
}
