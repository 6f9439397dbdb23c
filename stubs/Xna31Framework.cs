// Stands in for the XNA 3.1 framework members that MonoGame 3.8.6 lacks: GameTime.TotalRealTime (XNA 4
// merged real and game time) and Color.TransparentBlack (MonoGame's Color.Transparent), and for
// MathHelper.PiOver6, which the code reads although XNA had none either.
namespace Microsoft.Xna.Framework
{
    public static class Xna31Framework
    {
        extension(GameTime gameTime)
        {
            public System.TimeSpan TotalRealTime => gameTime.TotalGameTime;
        }

        extension(Color)
        {
            public static Color TransparentBlack => Color.Transparent;
        }

        extension(MathHelper)
        {
            public static float PiOver6 => MathHelper.Pi / 6f;
        }
    }
}
