using System;
using System.Linq;
using FunGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Threading;
using System.Diagnostics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace FunGame
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        /// <summary>
        /// When true, Draw shows this screen, which stays on view while Update loads, and a worker
        /// thread pumps the network session during the load; when false, Draw shows nothing of its
        /// own and no thread is created.
        /// </summary>
        bool loadingIsSlow;
        /// <summary>
        /// Set by Draw once this screen is active and is the only screen left; Update loads nothing
        /// until then.
        /// </summary>
        bool otherScreensAreGone;

        /// <summary>
        /// Null entries are skipped when the screens are added.
        /// </summary>
        GameScreen[] screensToLoad;

        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;
        NetworkSession networkSession;
        IMessageDisplay messageDisplay;

        TimeSpan loadAnimationTimer;
        /// <summary>
        /// Indexed by CurrentLevel in story mode to place the pulsing ring over the star map, so
        /// the level must be 0 to 7 or drawing throws IndexOutOfRangeException.
        /// </summary>
        public static Vector2[] levelPositions = 
        {
                                          new Vector2(264,532),
                                          new Vector2(420,477),
                                          new Vector2(1032,431),
                                          new Vector2(850,455),
                                          new Vector2(264,532),
                                          new Vector2(160,395),
                                          new Vector2(926,322),
                                          new Vector2(1139,306),
                                      };
        Texture2D controllerTexture;
        Texture2D ringSelector;
        Texture2D spinnerTexture;
        Texture2D rapLogoTexture;
        Texture2D boxTexture;

        private int level;
        
        /// <summary>
        /// Advanced by a fixed 0.15 radians per Draw call, so the spin speed follows the draw rate.
        /// </summary>
        private float orientation = 0;

        /// <summary>
        /// Startup shows the title image and the logo and hides the hint.
        /// </summary>
        bool startup;

           /// <summary>
           /// One hint is picked per loading screen and handed to every loaded screen through
           /// ExtraString.
           /// </summary>
           String[] HintStrings = 
    {  
        "Pressing A toggles your viewing distance.  When zoomed in, your ship is faster and more agile.",
        "Each time you repair Abaddon, the cost of repairing it doubles.  The cost resets every level.",
        "Your HUD has a compass.  Red arrows on the compass point towards enemy formations.",
        "Your HUD has a compass.  The white arrow on the compass points to Abaddon.",
        "Your HUD has a compass.  Cyan arrows on the compass point towards allies.",
        "Your HUD has a compass.  Blue arrows on the compass point towards objectives.",
        "Visit spacegame.example to find out more info and join the online community.",
        "Don't like the control scheme?  Change it up in the options menu.",
        "Need a gunner?  A co-pilot can press start on a controller to control your ship's turrets!",
       "Press the back button to view stats when playing multiplayer.",
    };
        private String hintString = "";

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,bool _startup,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            this.startup = _startup;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            // Read once here, so later level changes do not move the ring.
            level = screenManager.LocalGameData.CurrentLevel;
            spinnerTexture = screenManager.Game.Content.Load<Texture2D>("Images/spinner3");
            boxTexture = screenManager.Game.Content.Load<Texture2D>("Images/messagebox");
            controllerTexture = AbaddonContent.controller;
            ringSelector = AbaddonContent.RingSelector;
            rapLogoTexture = screenManager.Game.Content.Load<Texture2D>("Images/rapscallionlogo");
            // Chosen once so the same hint stays up for the whole load and matches the one the
            // loaded screens receive.
            int randomIndex = RandomMath.RandomIntBetween(0, HintStrings.Length - 1);
            hintString = HintStrings[randomIndex];
            // if we are not loading slowly we dont need a new thread
            if (loadingIsSlow)
            {
                // Created here but started only in Update, after the old screens have gone.
                backgroundThread = new Thread(BackgroundWorkerThread);
                // A manual-reset event stays signalled once Set, so the worker's next WaitOne
                // returns true and its loop ends.
                backgroundThreadExit = new ManualResetEvent(false);

                // Find out if there is a network session in progress.
                IServiceProvider services = screenManager.Game.Services;

                // GetService returns null when no session is registered; every later use checks
                // for null.
                networkSession = (NetworkSession)services.GetService(
                                                        typeof(NetworkSession));
                // the host marks the session as loading
                if (networkSession != null)
                    if (networkSession.IsHost == true)
                        networkSession.SessionProperties[(int)SessionProperty.CurrentNetworkState] = (int)CurrentNetworkState.Loading;

                messageDisplay = (IMessageDisplay)services.GetService(
                                                        typeof(IMessageDisplay));
            }
        }

        /// <summary>
        /// Exits every current screen first, then adds the loading screen, which holds back the new
        /// screens until the old ones have finished transitioning off.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,bool startup,
                                params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow, startup,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen, bool stillActive)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
            if (otherScreensAreGone)
            {
                // signalExit1 makes this block run once; after it the screen only waits for Draw
                // to set signalExit2.
                if (!signalExit1)
                {
                    if (backgroundThread != null)
                    {
                        // Started before AddScreen, because adding the new screens can block this
                        // thread for a long time while the worker keeps pumping the network
                        // session. Only this thread may draw; the frame Draw last presented stays
                        // on view meanwhile.
                        backgroundThread.Start();
                    }

                    foreach (GameScreen screen in screensToLoad)
                    {
                        if (screen != null)
                        {
                            screen.ExtraString = hintString;
                            ScreenManager.AddScreen(screen, ControllingPlayer);
                        }

                    }
                    if (backgroundThread != null)
                    {
                        // Set must come before Join: the worker exits only after the event is
                        // signalled, so Join alone would wait forever.
                        backgroundThreadExit.Set();

                        backgroundThread.Join();
                    }
                    // we should have all the new screens that the game requires by now, so we can
                    // exit the LoadScreen
                    signalExit1 = true;

                    // Without this, the next frame would see the whole load time as one huge
                    // elapsed interval.
                    ScreenManager.Game.ResetElapsedTime();
                }
                // Removal waits for signalExit2, which Draw sets only after signalExit1, so at
                // least one Draw follows the load.
                if (signalExit2 && signalExit1)
                {
                    this.ScreenManager.RemoveScreen(this);
                }
            }
        }

        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draw is where the loading screen notices it is alone, and so where the load gets
            // unblocked.
            if (ScreenState == ScreenState.Active && ScreenManager.GetScreens().Length == 1)
                otherScreensAreGone = true;

            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.MediumFont;
                if (ScreenManager.LocalGameData.GameMode == GameMode.Story)
                    font = ScreenManager.SmallFont;
                SpriteFont buttonFont = ScreenManager.SmallFont;

                Color normalColor = Color.White;
                Color outColor = new Color(0, 124, 156, 255);

                double time = gameTime.TotalGameTime.TotalSeconds;

                string message = "Loading";

                // Center the text in the viewport.
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Centered, then moved down below.
                Vector2 textPosition = (viewportSize - textSize) / 2;

                float scale = 0.4f;

                Vector2 abaddonHalfSize = new Vector2(AbaddonContent.abaddon.Width / 2, AbaddonContent.abaddon.Height / 2);
                // Top-left corner that centers the image. With a 720-pixel viewport and a
                // 200-pixel-high image, Y is 360 - 100 = 260, scaled below to 26.
                Vector2 abaddonPosition = (viewportSize / 2.0f) - abaddonHalfSize;

                Vector2 position = viewportSize / 2;
                Vector2 boxPosition = position;
                // make room for the bottom text
                position.X -= (boxTexture.Width / 2.0f) * scale - 40;
                position.Y -= 12;

                Vector2 origin = new Vector2(spinnerTexture.Width + 1, spinnerTexture.Height + 1) / 2;
                Vector2 boxOrigin = new Vector2(boxTexture.Width, boxTexture.Height) / 2;
                
                abaddonPosition.Y = abaddonPosition.Y * 0.1f;
                // Outside story mode the text goes 250 pixels below center; in story mode its Y is
                // scaled instead. With a 720-pixel viewport and 30-pixel text, (720 - 30) / 2 =
                // 345 becomes 621.
                if (ScreenManager.LocalGameData.GameMode != GameMode.Story)
                    textPosition.Y += 250;
                    
                else
                    textPosition.Y = textPosition.Y * 1.8f;
                position.Y += 250;
                boxPosition.Y += 250;


                // increment the timer.  reset it after it reaches 7 dots.
                loadAnimationTimer += gameTime.ElapsedGameTime;

                // Five steps per second, modulo 7, gives 0 to 6 dots and repeats every 1.4 s. At
                // 2.1 s: 10 % 7 = 3 dots.
                int amountToDraw = (int)(loadAnimationTimer.TotalSeconds * 5.0) % 7;

                message += new String('.', amountToDraw);

                spriteBatch.Begin();

                // Draw the outline of the text.
                
                for (int x = -1; x < 2; x++)
                {
                    for (int y = -1; y < 2; y++)
                    {
                        // Eight offset copies skip the center; the white copy drawn later lies on
                        // top of them and forms the outline.
                        if (x != 0 || y != 0)
                        {
                            Vector2 pos = textPosition;
                            pos.X += x;
                            pos.Y += y;
                            spriteBatch.DrawString(font, message, pos, outColor);
                        }
                    }
                }

                Texture2D pic = AbaddonContent.StarMap;
                // The star map is shown only in story mode outside startup.
                if (startup || ScreenManager.LocalGameData.GameMode != GameMode.Story)
                    pic = AbaddonContent.Title;

                // Eases toward 2.5 at a rate proportional to the remaining gap and snaps back to
                // 0.5 past 2, which makes the pulse. From 0.5 a 33 ms step adds 0.033 * 2.0 =
                // 0.066. The value lives on ScreenManager, so the pulse carries over between
                // screens.
                ScreenManager.RingSelectorScale += (float)gameTime.ElapsedGameTime.TotalSeconds * (2.5f - ScreenManager.RingSelectorScale);
                if (ScreenManager.RingSelectorScale > 2)
                    ScreenManager.RingSelectorScale = 0.5f;
                Vector2 ringSelectorOrigin = new Vector2(ringSelector.Width, ringSelector.Height) / 2;
                // Opacity falls as the ring grows.
                float ringOpacity = 2.5f - ScreenManager.RingSelectorScale;
                Color ringSelectorColor = new Color(1.0f, 1.0f, 1.0f, ringOpacity);
                spriteBatch.Draw(pic, Vector2.Zero, Color.White);
                Vector2 hintPosition = new Vector2();
                // Vertical offset of the hint from the image top: 515 outside story mode, 85
                // inside it. With abaddonPosition.Y at 26 the hint sits at 541.
                int hintOffsetY = 515;
                if (ScreenManager.LocalGameData.GameMode == GameMode.Story)
                    hintOffsetY = 85;
                hintPosition.Y = abaddonPosition.Y + hintOffsetY;
                hintPosition.X = (viewportSize.X - buttonFont.MeasureString(hintString).X) / 2;
                if (!startup)
                    spriteBatch.DrawString(buttonFont, hintString, hintPosition, Color.DarkOrange);

                if (ScreenManager.LocalGameData.GameMode != GameMode.Story)
                    spriteBatch.Draw(AbaddonContent.abaddon, abaddonPosition, Color.White);
                if (ScreenManager.LocalGameData.GameMode == GameMode.Story)
                    spriteBatch.Draw(ringSelector, levelPositions[this.level], null, ringSelectorColor, 0,
                        ringSelectorOrigin, ScreenManager.RingSelectorScale / 10, SpriteEffects.None, 1);
                
                    // Outside story mode the spinner and box are drawn before the text so the text
                    // stays on top.
                    if (ScreenManager.LocalGameData.GameMode != GameMode.Story)
                    {
                        orientation += 0.15f;
                        spriteBatch.Draw(spinnerTexture, position, null, new Color(255, 255, 255, 126), orientation, origin, scale, SpriteEffects.None, 1);
                        spriteBatch.Draw(boxTexture, boxPosition, null, Color.White, 0, boxOrigin, scale,
                        SpriteEffects.None, 1);
                        spriteBatch.DrawString(font, message, textPosition, normalColor);
                    }
                    else
                        spriteBatch.DrawString(font, message, textPosition, normalColor);
                    
                    if (startup)
                        spriteBatch.Draw(rapLogoTexture, new Vector2(830, 340), null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 1);
                spriteBatch.End();
            }
            // Once the transition has finished, we know it is now safe for the background thread to exit.
            if (signalExit1)
                signalExit2 = true;
        }

        bool signalExit1 = false;
        bool signalExit2 = false;
        /// <summary>
        /// Separate thread that pumps the network session while the real
        /// game is busy loading its content.
        /// </summary>
        void BackgroundWorkerThread()
        {
            // Pumps about 30 times per second until the exit event is Set.
            while (!backgroundThreadExit.WaitOne(33, false))
            {
                UpdateNetworkSession();
            }
        }

        /// <summary>
        /// Helper for updating the network session from the background thread.
        /// </summary>
        void UpdateNetworkSession()
        {
            // A session that is missing or has ended is not pumped.
            if ((networkSession == null)
                || (networkSession.SessionState == NetworkSessionState.Ended))
                return;

            try
            {
                networkSession.Update();
            }
            catch
            {
                // If the network session has unexpectedly terminated,
                // we don't want the loading animation to crash.  Rather
                // than crash inside Update, we flag the loading screen
                // as terminated.
                networkSession = null;
            }
        }

    }
}
