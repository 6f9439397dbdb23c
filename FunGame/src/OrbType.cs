/*
 * Lists the orb kinds: money, power-up, energy wall and gravity well.
 */
namespace FunGame
{
    public enum OrbType { Money, PowerUp, EnergyWall, GravityWell}
}
