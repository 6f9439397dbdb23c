/*
 * Sorts game entities into player, enemy, projectile and neutral kinds.
 */
namespace FunGame
{
    public enum EntityType  { PLAYER_TYPE, ENEMY_TYPE, PROJECTILE_TYPE, NEUTRAL_TYPE }
}
