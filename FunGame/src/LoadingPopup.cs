using System;
using System.Linq;
using FunGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Threading;
using System.Diagnostics;
using Microsoft.Xna.Framework.Net;

namespace FunGame
{
    /// <summary>
    /// A popup that stays on top of the current screen while a loading
    /// method (such as saving or reading player data) runs, showing a
    /// spinner and a status message.
    /// </summary>
    class LoadingPopup : GameScreen
    {
        bool loadingIsSlow;
        public delegate void LoadingDelegate(LoadingArgs args);
        /// <summary>
        /// Synchronized accessors lock the instance, so adds and removes from different threads are
        /// serialized.
        /// </summary>
        public event LoadingDelegate LoadingMethod
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { loadingHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { loadingHandler -= value; }
        }
        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;
        NetworkSession networkSession;
        IMessageDisplay messageDisplay;
        /// <summary>
        /// Set by Draw; Update loads only after the popup has been drawn, so that frame stays on view
        /// while the load blocks the main thread.
        /// </summary>
        bool drawn;

        TimeSpan loadAnimationTimer;
        public static Vector2[] levelPositions =
        {
                                          new Vector2(264,532),
                                          new Vector2(418,476),
                                          new Vector2(1032,431),
                                          new Vector2(850,455),
                                          new Vector2(264,532),
                                          new Vector2(264,532)
                                      };

        /// <summary>
        /// Holds the method given to Load plus any added through LoadingMethod, all called with the
        /// same args. If it is empty, invoking it throws NullReferenceException.
        /// </summary>
        LoadingDelegate loadingHandler;
        LoadingArgs loadingArgs;

        Texture2D loadingTexture;
        Texture2D boxTexture;
        private float orientation = 0;
        private int level;
        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingPopup(ScreenManager screenManager, bool loadingIsSlow, LoadingDelegate methodToBeUsed, LoadingArgs args)
        {
            this.loadingIsSlow = loadingIsSlow;
            loadingHandler += methodToBeUsed;
            loadingArgs = args;
            // Layered over the current screen instead of replacing it.
            this.IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            level = screenManager.LocalGameData.CurrentLevel;
            loadingTexture = screenManager.Game.Content.Load<Texture2D>("Images/spinner2");
            boxTexture = screenManager.Game.Content.Load<Texture2D>("Images/blackfade");
            // if we are not loading slowly we dont need a new thread
            if (loadingIsSlow)
            {
                backgroundThread = new Thread(BackgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);

                // Find out if there is a network session in progress.
                IServiceProvider services = screenManager.Game.Services;

                networkSession = (NetworkSession)services.GetService(typeof(NetworkSession));

                messageDisplay = (IMessageDisplay)services.GetService(
                                                        typeof(IMessageDisplay));
            }
        }

        /// <summary>
        /// Runs on the calling thread, so Update blocks until every handler returns.
        /// </summary>
        private void ExecuteLoading()
        {
            loadingHandler(loadingArgs); 
        }

        /// <summary>
        /// Unlike LoadingScreen.Load, this leaves the existing screens in place, and no controlling
        /// player is set.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                LoadingDelegate loadingMethod, LoadingArgs args)
        {

            LoadingPopup loadingScreen = new LoadingPopup(screenManager,
                                                            loadingIsSlow, loadingMethod, args);


            screenManager.AddScreen(loadingScreen, null);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen, bool stillActive)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
            // The whole load happens inside one Update call once the popup is active and drawn.
            if (IsActive && drawn)
            {
                if (backgroundThread != null)
                {
                    // Started before the load so the network session is pumped while the main
                    // thread is blocked.
                    backgroundThread.Start();
                }
                // Removed before the blocking load; the frame last drawn keeps showing the popup
                // until the load returns.
                this.ScreenManager.RemoveScreen(this);
                ExecuteLoading();
                // Keeps the popup on view for at least one more second after the load returns, so
                // even a quick save leaves the popup visible.
                Thread.Sleep(1000);
                if (backgroundThread != null)
                {
                    // Set must come before Join, or Join would wait on a worker that never leaves
                    // its loop.
                    backgroundThreadExit.Set();

                    backgroundThread.Join();
                }
                // Keeps the blocked time from appearing as one huge elapsed interval on the next
                // frame.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.MediumFont;
                Color normalColor = Color.White;
                Color outColor = new Color(0, 124, 156, 255);

                double time = gameTime.TotalGameTime.TotalSeconds;

                // LoadType picks a specific message; any other value keeps the resource text.
                string message = Resources.Loading;
                if (loadingArgs.LoadType == LoadType.Writing)
                    message = ("SAVING");
                else if (loadingArgs.LoadType == LoadType.Reading)
                    message = ("READING PLAYER DATA");


                // Center the text in the viewport.
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Centered, then nudged 6 pixels down.
                Vector2 textPosition = ((viewportSize - textSize) / 2) + new Vector2(0.0f, 6);

                float scale = 0.4f;

                Vector2 position = viewportSize / 2;
                // Spinner centered 64 pixels below the middle of the screen.
                position.Y += 64;

                Vector2 origin = new Vector2(loadingTexture.Width, loadingTexture.Height) / 2;
                Vector2 boxOrigin = new Vector2(boxTexture.Width, boxTexture.Height) / 2;

                // increment the timer.  reset it after it reaches 5 dots.
                loadAnimationTimer += gameTime.ElapsedGameTime;

                // Five steps per second, modulo 5, gives 0 to 4 dots and repeats every second. At
                // 1.6 s: 8 % 5 = 3 dots.
                int amountToDraw = (int)(loadAnimationTimer.TotalSeconds * 5.0) % 5;
                float dp = (float)loadAnimationTimer.TotalSeconds / 10;
                message += new String('.', amountToDraw);

                spriteBatch.Begin();
                // allow rotation
                orientation += 0.15f;
                Color _whiteHighlight = Color.White;
                // Alpha swings with sin(2 * orientation) between 255 * 0.5 = 127 and 255. At a
                // sine of 0 it is 191.
                _whiteHighlight.A = (byte)(255 * (0.75f + (float)Math.Sin(
                (double)(orientation * 2.0f)) / 4.0f));
                // The fade covers a fixed 1280 by 720 area over the repainted screens; the spinner
                // and text go on top of it.
                spriteBatch.Draw(boxTexture, new Rectangle(0, 0, 1280, 720), null, Color.White);
                spriteBatch.Draw(loadingTexture, position, null, _whiteHighlight, orientation, origin, scale,
                        SpriteEffects.None, 1);
                // Draw the outline of the text.

                for (int x = -1; x < 2; x++)
                {
                    for (int y = -1; y < 2; y++)
                    {
                        if (x != 0 || y != 0)
                        {
                            Vector2 pos = textPosition;
                            pos.X += x;
                            pos.Y += y;
                            spriteBatch.DrawString(font, message, pos, outColor);
                        }
                    }
                }
                spriteBatch.DrawString(font, message, textPosition, normalColor);
                // end drawing
                spriteBatch.End();
            }
            drawn = true;
        }


        /// <summary>
        /// Separate thread that pumps the network session while the real
        /// game is busy loading its content.
        /// </summary>
        void BackgroundWorkerThread()
        {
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
