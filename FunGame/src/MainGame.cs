using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace FunGame
{
    /// <summary>
    /// The game: a 1280x720 back buffer, the gamer services, and the ScreenManager, which queues the
    /// first screens and adds the audio and vibration managers itself.
    /// </summary>
    public class MainGame : Game
    {
        GraphicsDeviceManager graphics;

        public MainGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // AudioManager copies the root directory in its constructor, so it is set first.
            Content.RootDirectory = "Content";
            Components.Add(new GamerServicesComponent(this));
            Components.Add(new ScreenManager(this));
        }

        static void Main()
        {
            using (MainGame game = new MainGame())
                game.Run();
        }
    }
}
