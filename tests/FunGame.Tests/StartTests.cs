using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

// The game runs alone, not beside tests that change the trial flag or the shop lists.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FunGame.Tests
{
    /// <summary>
    /// Starts the real game (under Xvfb in CI) on a new profile and plays it with a virtual SDL
    /// game pad, as the game reads only pads: A at "Press any button", B on the trial screen,
    /// CAMPAIGN, New Game, then, with the ship left idle, watches level 1's first wave for a minute
    /// after its window closes, or until a ship joins it; Start, Quit Game and A back to the main
    /// menu, down to EXIT, A, and A again to confirm. One run for the start and campaign tests, as
    /// a process starts the game once.
    /// </summary>
    class GameRun : GameComponent
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr pad, int button, byte value);
        const int A = 0, B = 1, Start = 6, Down = 12;

        public static readonly Lazy<GameRun> Played = new Lazy<GameRun>(() =>
        {
            // The content screen fills the shop lists once per process; other tests filled them too.
            BuyLists.ClearLists();
            Environment.SetEnvironmentVariable("FUNGAME_STORAGE", Directory.CreateTempSubdirectory().FullName);
            using (MainGame game = new MainGame())
            {
                GameRun run = new GameRun(game);
                game.Components.Add(run);
                game.Run();
                return run;
            }
        });

        IntPtr pad;
        int frame, held = -1;
        GameScreen previous;
        public bool SawMainMenu, SawExitConfirm, WaveWatched, TimedOut, TitleSongAtMenu;
        public double WaveClosedAt = -1;
        public int ShipsAtClose, MostShipsAfter;
        GameRun(Game game) : base(game) { }

        void Press(int button) { SDL_JoystickSetVirtualButton(pad, button, 1); held = button; frame = 0; }

        public override void Update(GameTime gameTime)
        {
            if (pad == IntPtr.Zero)
                pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 21, 0));
            if (gameTime.TotalGameTime.TotalSeconds > 240)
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
            if (top is LoadingFinishedScreen || top is ConversationScreen || top is CampaignMenuScreen)
                Press(A);
            else if (top is TrialScreen || top is DockingScreen)
                Press(B);
            else if (top is MainMenuScreen menu)
            {
                SawMainMenu = true;
                // The title song (0.25 s, not looped) has ended before the menu first shows; the
                // menu plays it again.
                if (!WaveWatched)
                    TitleSongAtMenu = MediaPlayer.State == MediaState.Playing;
                // CAMPAIGN is the first of the seven entries, EXIT the last.
                int wanted = WaveWatched ? 6 : 0;
                Press(menu.CurrentSelection == wanted ? A : Down);
            }
            else if (top is GameplayScreen gameplay)
                Watch((Scene)typeof(GameplayScreen).GetField("scene", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gameplay));
            else if (top is PauseMenuScreen pause)
                // Quit Game is the third entry.
                Press(pause.CurrentSelection == 2 ? A : Down);
            else if (top is MessageBoxScreen)
            {
                SawExitConfirm |= previous is MainMenuScreen;
                Press(A);
            }
            previous = top;
        }

        void Watch(Scene scene)
        {
            if (WaveClosedAt < 0 && scene.Spawner.SpawnState == SpawnState.Dead)
            {
                WaveClosedAt = scene.Time;
                ShipsAtClose = MostShipsAfter = scene.EnemyShips.Count;
            }
            else if (WaveClosedAt >= 0)
                MostShipsAfter = Math.Max(MostShipsAfter, scene.EnemyShips.Count);
            if (WaveClosedAt >= 0 && (scene.Time > WaveClosedAt + 60 || MostShipsAfter > ShipsAtClose))
            {
                WaveWatched = true;
                Press(Start);
            }
        }
    }

    public class StartTests
    {
        [Fact]
        public void GameStartsReachesTheMainMenuAndExitsOnConfirm()
        {
            GameRun run = GameRun.Played.Value;
            Assert.True(run.SawMainMenu && run.SawExitConfirm && !run.TimedOut);
            Assert.True(run.TitleSongAtMenu);
        }
    }
}
