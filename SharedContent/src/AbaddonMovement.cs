/*
 * Defines the movement modes an Abaddon can be given; no behaviour is attached to them here.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;


namespace SharedContent
{
    public enum AbaddonMovement
    {
        Move,
        MoveOnTrigger,
        Still,
        Intercept,
    }
}
