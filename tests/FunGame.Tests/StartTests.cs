using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Xunit;

// The game runs alone, not beside tests that change the trial flag or the shop lists.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FunGame.Tests
{
    /// <summary>
    /// Starts the real game (under Xvfb in CI) and plays it with a virtual SDL game pad, as the
    /// game reads only pads: A at "Press any button", B on the trial screen, down to EXIT, A, and
    /// A again to confirm.
    /// </summary>
    public class StartTests
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr pad, int button, byte value);
        const int A = 0, B = 1, Down = 12;

        class Player : GameComponent
        {
            IntPtr pad;
            int frame, held = -1;
            public bool SawMainMenu, SawConfirm, TimedOut;
            public Player(Game game) : base(game) { }

            void Press(int button) { SDL_JoystickSetVirtualButton(pad, button, 1); held = button; frame = 0; }

            public override void Update(GameTime gameTime)
            {
                if (pad == IntPtr.Zero)
                    pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 21, 0));
                if (gameTime.TotalGameTime.TotalSeconds > 60)
                {
                    TimedOut = true;
                    Game.Exit();
                }
                if (++frame < 5)
                    return;
                if (held >= 0)
                {
                    SDL_JoystickSetVirtualButton(pad, held, 0);
                    held = -1; frame = 0;
                    return;
                }
                GameScreen top = Game.Components.OfType<ScreenManager>().First().GetScreens().LastOrDefault();
                if (top == null || top.ScreenState != ScreenState.Active)
                    return;
                if (top is LoadingFinishedScreen)
                    Press(A);
                else if (top is TrialScreen)
                    Press(B);
                else if (top is MainMenuScreen menu)
                {
                    SawMainMenu = true;
                    // EXIT is the last of the seven entries.
                    Press(menu.CurrentSelection == 6 ? A : Down);
                }
                else if (top is MessageBoxScreen)
                {
                    SawConfirm = true;
                    Press(A);
                }
            }
        }

        [Fact]
        public void GameStartsReachesTheMainMenuAndExitsOnConfirm()
        {
            // The content screen fills the shop lists once per process; other tests filled them too.
            BuyLists.ClearLists();
            using (MainGame game = new MainGame())
            {
                Player player = new Player(game);
                game.Components.Add(player);
                game.Run();
                Assert.True(player.SawMainMenu && player.SawConfirm && !player.TimedOut);
            }
        }
    }
}
