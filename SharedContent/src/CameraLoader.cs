/*
 * Groups the settings for one camera view: a view type from the enum below, a length held as a
 * double, and a 2D position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;


namespace SharedContent
{
    public struct CameraControl
    {
        public CameraViewEnum CameraViewType;
        public double ViewLength;
        public Vector2 ViewPosition;
    }
    public enum CameraViewEnum
    {
        Position,
        Player,
        Abaddon,
        Enemy,
        Planet,
    }
}
