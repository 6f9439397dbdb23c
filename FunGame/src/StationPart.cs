/*
 * Names the four sides of a station: up, down, left and right.
 */
namespace FunGame
{
    public enum StationPart { Up, Down, Left, Right }
}
