/*
 * Lists the three control schemes for how rotation and thrust combine.
 */
namespace FunGame
{
    public enum MovementType { PointAndThrust, Independent, SingleAxisRotation }
}
