/*
 * Classifies networked entities, with DontCare first so it takes the value zero.
 */
namespace FunGame
{
    public enum NetworkEntityType { DontCare , PlayerType, RemotePlayerType, PlayerBaseType, EnemyType }
}
