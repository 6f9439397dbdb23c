/*
 * Follows an entity's life as it goes from unborn to alive to dead.
 */
namespace FunGame
{
    public enum SpawnState { Unborn, Alive, Dead }
}
