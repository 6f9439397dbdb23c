/*
 * Runs one level of play in two phases. First comes a waiting phase. In a network session the host
 * picks a random level angle and sends it with the level number to each remote gamer. It counts
 * their acknowledgements and then sends a start message, while clients reply and wait. Once
 * readyToBegin is set, Update drives the Scene each frame, opens a DockingScreen when the player
 * docks, and on failure or success queues an ending screen or loads the next story level. Input
 * and glow drawing do nothing until then, and every network message passes through the one shared
 * packetWriter and packetReader pair.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace FunGame
{
    internal class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Null means single player. A session whose AllGamers.Count is 1 is treated like single
        /// player for pausing and noise shut-off.
        /// </summary>
        NetworkSession networkSession;
        /// <summary>
        /// Taken from ScreenManager.Game.Content in LoadContent, so assets are shared with the rest
        /// of the game and UnloadContent leaves them loaded.
        /// </summary>
        ContentManager content;
        Scene scene;
        Starfield starfield;

        /// <summary>
        /// Captured in Update just before scene.Update and handed to XInputHelper in HandleInput,
        /// so input handling uses the keyboard state read by the last active Update.
        /// </summary>
        KeyboardState kbState;

        /// <summary>
        /// Holds scene.PlayerDocked from before this frame's scene.Update, so Update can detect the
        /// frame on which the player goes from undocked to docked.
        /// </summary>
        bool previousDockStatus;

        /// <summary>
        /// The most recently opened docking screen, kept so Update can close it when the base is
        /// destroyed or the level ends, and can clear PlayerDocked once it exits.
        /// </summary>
        DockingScreen dockingScreen;

        /// <summary>
        /// Switches the screen from the waiting phase to play. It is set by BeginGamePlay, by a
        /// StartPacket, by the host's acknowledgement count or timeout, or by ReadAnglePacket when
        /// joining a game in progress.
        /// </summary>
        bool readyToBegin = false;
        /// <summary>
        /// Set once the first docking screen opens. Outside Story mode this stops the proximity
        /// rule from reopening the screen every frame while the camera stays near the base.
        /// </summary>
        bool firstDock;

        /// <summary>
        /// Cosine of three times the total seconds, so it swings between -1 and 1 about every 2.1
        /// seconds and drives the blinking of the waiting text.
        /// </summary>
        float waitAlpha;
        /// <summary>
        /// Host-side count of acknowledgement packets, compared against AllGamers.Count - 1, one
        /// per remote gamer. With 4 gamers the host waits for 3.
        /// </summary>
        float anglePacketsRecieved;
        /// <summary>
        /// Seconds spent in the waiting phase. The host starts anyway after 24, and a client shows
        /// the dropped message once it passes 27.
        /// </summary>
        float waitTime;

        /// <summary>
        /// Every outgoing message first writes a PacketType byte, which the receive loop in Update
        /// reads back to pick a handler.
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();

        /// <summary>
        /// True only for the first waiting-phase Update, so the game data request and the host's
        /// angle broadcast are each sent once.
        /// </summary>
        bool firstFrame = true;

        Texture2D isTalkingTexture;
        /// <summary>
        /// Position of the first chat row; each later gamer is drawn one SmallFont line lower.
        /// </summary>
        Vector2 chatIconsPosition = new Vector2(900, 500);

        /// <summary>
        /// True when the screen joins or restarts a game already under way. The client then asks
        /// the host for game data and starts as soon as an angle packet arrives.
        /// </summary>
        bool gameInProgress = false;
        bool recieivedGameData = true;
        /// <summary>
        /// IsActive as of the previous Update, used to react once to the change from active to
        /// inactive.
        /// </summary>
        bool previousActive;

        Queue<byte> newlyJoinedPlayers;

        /// <summary>
        /// Hides the base IsActive. With no session or a one-gamer session it follows the base
        /// value, so covering screens pause play. With several gamers it stays true unless exiting,
        /// so the scene keeps updating under pause or docking screens.
        /// </summary>
        private new bool IsActive
        {
            get
            {
                if (networkSession == null)
                    return base.IsActive;
                if (networkSession.AllGamers.Count == 1)
                    return base.IsActive;
                return !IsExiting;
            }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Zero transition times make the screen appear and leave at once. gameInProgress is passed
        /// on to the Scene in LoadContent.
        /// </summary>
        public GameplayScreen(NetworkSession networkSession, bool gameInProgress)
        {
            this.networkSession = networkSession;
            this.gameInProgress = gameInProgress;
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
            kbState = new KeyboardState();
        }
        /// <summary>
        /// Order matters here. The level number is read from the session properties before the
        /// Starfield and Scene are built, because both take CurrentLevel. Each load also adds
        /// current multiplayer scores to the totals and resets triggers. ResetElapsedTime at the
        /// end keeps loading time from being seen as one long frame.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = ScreenManager.Game.Content;
            isTalkingTexture = content.Load<Texture2D>("chat_talking");
            ScreenManager.GameLoadRequested = true;
            ScreenManager.LocalGameData.MultiplayerScores.AddCurrentScoresToTotal();
            ScreenManager.TriggerSystem.ResetTriggers();
            if (networkSession != null)
            {
                // In network play the session property set by the host decides the level,
                // overriding any local value.
                ScreenManager.LocalGameData.CurrentLevel = networkSession.SessionProperties[(int)SessionProperty.CurrentLevel].Value;
            }

            Color starColor = Color.White;
            starfield = new Starfield(Vector2.Zero, starColor.RandomBackgroundColor().ToVector4(), starColor.RandomBackgroundColor().ToVector4(), ScreenManager.GraphicsDevice, content, ScreenManager.LocalGameData.CurrentLevel, ScreenManager.LocalGameData.GameMode);
            starfield.LoadContent();

            scene = new Scene(content, networkSession, ScreenManager);
            scene.GameInProgress = gameInProgress;
            scene.LoadContent();
            if (ControllingPlayer != null)
                scene.ControllingPlayer = ControllingPlayer.Value;
            ScreenManager.Game.ResetElapsedTime();
        }
        /// <summary>
        /// Hooked to a LoadingFinishedScreen's Accepted event during story progression. It ends the
        /// waiting phase and picks music by level: 3 or 4 get one song, 2 or 5 another, and every
        /// other level the default.
        /// </summary>
        public void BeginGamePlay(object sender, PlayerIndexEventArgs e)
        {
            readyToBegin = true;
            ScreenManager.AudioManager.StopSong();
            if (scene.LocalGameData.CurrentLevel == 3 || scene.LocalGameData.CurrentLevel == 4)
            {
                ScreenManager.AudioManager.PlaySong("EnemyCampaign", true);
            }
            else if (scene.LocalGameData.CurrentLevel == 2 || scene.LocalGameData.CurrentLevel == 5)
            {
                ScreenManager.AudioManager.PlaySong("HumanCampaign", true);
            }
            else
            {
                ScreenManager.AudioManager.PlaySong("AbaddonMain", true);            
            }
        }
        /// <summary>
        /// Stops noise before disposing the scene. The shared content manager is left loaded.
        /// </summary>
        public override void UnloadContent()
        {
            if (starfield != null) starfield.UnloadContent();
            ScreenManager.ShutOffNoise();
            scene.Dispose();
            scene = null;
            dockingScreen = null;
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// While readyToBegin is false, only the waiting-phase logic runs and the method returns
        /// early. After that it updates the scene, handles docking, and handles the end of the
        /// level.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
            if (!readyToBegin)
            {
                waitAlpha = (float)Math.Cos(gameTime.TotalGameTime.TotalSeconds * 3);
                waitTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (networkSession != null)
                {
                    // Drains every waiting packet this frame. Each packet is dispatched by its
                    // leading type byte.
                    while (networkSession.LocalGamers[0].IsDataAvailable)
                    {
                        // Any exception while reading a packet is caught and ignored, and the loop
                        // moves on to the next available packet.
                        try
                        {
                            NetworkGamer sender;
                            networkSession.LocalGamers[0].ReceiveData(packetReader, out sender);
                            PacketType messageType = (PacketType)packetReader.ReadByte();
                            if (messageType == PacketType.AnglePacket)
                            {
                                ReadAnglePacket();
                            }
                            if (messageType == PacketType.GameDataRequestPacket)
                            {
                                ReadGameDataRequestPacket();
                            }
                            // The acknowledgement's gamer id byte and gameInProgress flag are read
                            // only to consume the packet; only the count is used.
                            if (messageType == PacketType.AngleRecievedPacked)
                            {
                                packetReader.ReadByte();
                                packetReader.ReadBoolean();
                                anglePacketsRecieved++;
                            }
                            // The client receives the host's start signal and begins play with the
                            // default song.
                            if (messageType == PacketType.StartPacket)
                            {
                                readyToBegin = true;
                                ScreenManager.AudioManager.StopSong();
                                ScreenManager.AudioManager.PlaySong("AbaddonMain", true);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // A screen joining a game in progress asks the host once for the angle and
                    // level. The reply arrives as an AnglePacket, handled by ReadAnglePacket.
                    if (gameInProgress && firstFrame)
                    {
                        packetWriter.Write((byte)PacketType.GameDataRequestPacket);
                        packetWriter.Write(networkSession.LocalGamers[0].Id);
                        networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder, networkSession.Host);
                    }

                    // On its first frame the host marks the session as in gameplay, picks an angle
                    // between 0 and 2π, and sends the angle and level to each remote gamer
                    // separately.
                    if (networkSession.IsHost && firstFrame)
                    {
                        networkSession.SessionProperties[(int)SessionProperty.CurrentNetworkState] = (int)CurrentNetworkState.Gameplay;

                        ScreenManager.LocalGameData.CurrentLevelAngle = RandomMath.RandomBetween(0, MathHelper.TwoPi);

                        LocalNetworkGamer lgamer = networkSession.LocalGamers[0];
                        foreach (NetworkGamer gamer in networkSession.RemoteGamers)
                        {
                            packetWriter.Write((byte)PacketType.AnglePacket);
                            packetWriter.Write(ScreenManager.LocalGameData.CurrentLevelAngle);
                            packetWriter.Write(ScreenManager.LocalGameData.CurrentLevel);
                            lgamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, gamer);
                        }
                    }

                    if (networkSession.IsHost)
                    {
                        // With 3 gamers the host needs 2 acknowledgements, or it starts after 24
                        // seconds if one never arrives. A host alone has a count of 1, so 0 >= 0
                        // and play starts on the first frame.
                        if (anglePacketsRecieved >= networkSession.AllGamers.Count - 1 || waitTime > 24)
                        {
                            readyToBegin = true;
                            ScreenManager.AudioManager.StopSong();
                            ScreenManager.AudioManager.PlaySong("AbaddonMain", true);

                            // The local start is set first, then one StartPacket goes to each
                            // remote gamer.
                            LocalNetworkGamer lgamer = networkSession.LocalGamers[0];
                            foreach (NetworkGamer gamer in networkSession.RemoteGamers)
                            {
                                packetWriter.Write((byte)PacketType.StartPacket);
                                lgamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, gamer);
                            }
                        }
                    }
                    else
                    {
                        // True only on the frame waitTime crosses 27. For example, going from
                        // 26.99 to 27.006 with a 0.016 second step passes the check, so the
                        // message box is added exactly once.
                        if (waitTime > 27 && waitTime - (float)gameTime.ElapsedGameTime.TotalSeconds <= 27)
                        {
                            MessageBoxScreen confirmDroppedGameMessageBox = new MessageBoxScreen("You have been dropped from the game!");
                            confirmDroppedGameMessageBox.Accepted += ConfirmDroppedGameAccepted;
                            ScreenManager.AddScreen(confirmDroppedGameMessageBox, networkSession.LocalGamers[0].SignedInGamer.PlayerIndex);
                        }
                    }
                }
                else 
                {
                    // Without a session this branch runs on every waiting frame until readyToBegin
                    // is set, which here only BeginGamePlay does, so the last angle chosen is the
                    // one used. Story mode uses a fixed π/6, while other modes pick a value
                    // between -π and π.
                    if (ScreenManager.LocalGameData.GameMode != GameMode.Story)
                            ScreenManager.LocalGameData.CurrentLevelAngle = RandomMath.RandomBetween(-MathHelper.Pi, MathHelper.Pi);
                    else
                        ScreenManager.LocalGameData.CurrentLevelAngle = MathHelper.PiOver6;
                }
                // The return keeps the scene from updating during the waiting phase.
                firstFrame = false;
                return;
            }

            // On the frame the screen stops being active, noise is shut off once if a controlling
            // player is set.
            if (!IsActive && previousActive)
            {
                if (ControllingPlayer != null)
                    ScreenManager.ShutOffNoise();
            }

            if (IsActive)
            {
                // When the game window loses focus, the pause menu opens only without a session or
                // with a single gamer; otherwise play continues.
                if (!ScreenManager.Game.IsActive)
                {
                    if (networkSession == null || (networkSession != null && networkSession.AllGamers.Count == 1))
                    {
                        if (networkSession == null || (networkSession != null && networkSession.AllGamers.Count == 1))
                        {
                            ScreenManager.ShutOffNoise();
                        }
                        ScreenManager.AddScreen(new PauseMenuScreen(networkSession, scene.Player), null);
                    }
                }
                if (networkSession != null)
                {
                    if (networkSession.SessionState == NetworkSessionState.Playing)
                    {
                        // If the host changes the game mode property during play, data is reset
                        // and a fresh GameplayScreen flagged as in progress is loaded, which will
                        // request the angle from the host.
                        if ((int)ScreenManager.LocalGameData.GameMode != networkSession.SessionProperties[(int)SessionProperty.GameMode].Value)
                        {
                            ScreenManager.LocalGameData.GameMode = (GameMode)networkSession.SessionProperties[(int)SessionProperty.GameMode].Value;
                            ScreenManager.ResetData();
                            GameplayScreen screen = new GameplayScreen(networkSession, true);
                            LoadingScreen.Load(ScreenManager, true, null, false, screen);
                        }
                    }
                }
                // Captured before scene.Update so the docking check below sees any change this
                // frame's update makes.
                previousDockStatus = scene.PlayerDocked;
                kbState = Keyboard.GetState();
                scene.Update(gameTime);

                if (!(scene.PlayerBase.Destroyed))
                {
                    // Opens docking when the trigger flag is set, or when the player became docked
                    // this frame at or after LastUndockTime with more than 1 second of scene time.
                    // Outside Story mode it also opens before the first dock if the camera is
                    // within 100 units of the player base.
                    if (ScreenManager.TriggerSystem.AddDockingScreenFlag == true ||
                        ((previousDockStatus != scene.PlayerDocked && previousDockStatus == false &&
                        (gameTime.TotalGameTime.TotalSeconds >= scene.LastUndockTime) &&
                        scene.Time > 1) ||
                        ScreenManager.LocalGameData.GameMode != GameMode.Story && !firstDock && Vector2.Distance(Scene.camera.K.position, scene.PlayerBase.Ship.K.position) < 100))
                    {
                        // The trigger system can refuse the screen, but the three dock triggers
                        // are attempted either way.
                        if (ScreenManager.TriggerSystem.AllowDockingScreen(scene))
                        {
                            dockingScreen = new DockingScreen(scene);
                            dockingScreen.Content = content;
                            ScreenManager.AddScreen(dockingScreen, ControllingPlayer);
                            ScreenManager.TriggerSystem.AddDockingScreenFlag = false;
                            firstDock = true;
                        }
                        ScreenManager.TriggerSystem.AttemptTrigger("FirstDock", this.scene, "", "");
                        ScreenManager.TriggerSystem.AttemptTrigger("SecondDock", this.scene, "", "");
                        ScreenManager.TriggerSystem.AttemptTrigger("FinalDock", this.scene, "", "");

                        
                    } 
                }

                // While the docking screen is exiting and docking is allowed, the player is
                // undocked so the undocked-to-docked change can fire again on the next dock.
                if (dockingScreen != null && dockingScreen.IsExiting)
                {
                    if (ScreenManager.TriggerSystem.AllowDockingScreen(scene))
                    {
                        scene.PlayerDocked = false;
                    }
                }

                if (dockingScreen != null && scene.PlayerBase.Destroyed)
                {
                    dockingScreen.ExitScreen();
                }

                // Failure is checked before success, so it wins if both are set. The docking
                // screen is closed and a losing ending screen is queued with a best-score check. A
                // save is requested, and the return skips storing previousActive.
                if (scene.PlayerFail)
                {
                    if (dockingScreen != null && !dockingScreen.IsExiting)
                    {
                        dockingScreen.ExitScreen();
                    }
                    ScreenManager.AddScreen(new GameEndingScreen(networkSession, false, ScreenManager.LocalPlayerData.IsBestScore(ScreenManager.LocalGameData.GameMode, scene.EndTime, ScreenManager.LocalGameData.CurrentAmbushKills, networkSession != null), ScreenManager.LocalGameData.GameMode, scene.EndTime), null);
                    ExitScreen();
                    ScreenManager.GameSaveRequested = true;
                    return;
                }
                else if (scene.PlayerSuccess)
                {
                    if (dockingScreen != null && !dockingScreen.IsExiting)
                    {
                        dockingScreen.ExitScreen();
                    }
                    if (ScreenManager.LocalGameData.GameMode == GameMode.Story)
                    {
                        // Story continues while the level is below 8, or below 4 in trial mode.
                        // For example, trial level 3 loads level 4, while trial level 4 shows the
                        // campaign complete screen.
                        if ((ScreenManager.LocalGameData.CurrentLevel < 8 && !ScreenManager.IsTrialMode) || (ScreenManager.IsTrialMode && ScreenManager.LocalGameData.CurrentLevel < 4))
                        {
                            ScreenManager.LocalPlayerData.LoadStoryModeAttributes(ScreenManager.Game.Content, ScreenManager.LocalGameData.CurrentLevel + 1);
                            GameplayScreen screen = new GameplayScreen(networkSession, false);
                            LoadingFinishedScreen finishedScreen = new LoadingFinishedScreen("Press any button to continue", true);
                            finishedScreen.CampaignLevel = ScreenManager.LocalGameData.CurrentLevel;
                            // The new screen stays in its waiting phase until the player accepts
                            // the finished screen, which calls BeginGamePlay.
                            finishedScreen.Accepted += screen.BeginGamePlay;
                            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, false, screen, finishedScreen);
                            // CurrentLevel has not been advanced here, so CashArray is indexed by
                            // the level just finished minus one; level 1 uses element 0. Recent
                            // injections are multiplied in, then cleared.
                            ScreenManager.LocalPlayerData.TotalCashInjections += PlayerData.CashArray[ScreenManager.LocalGameData.CurrentLevel - 1] * ScreenManager.LocalPlayerData.RecentCashInjections;
                            ScreenManager.LocalPlayerData.RecentCashInjections = 0;
                            ScreenManager.LocalPlayerData.NeedsToBeSaved = true;
                            ScreenManager.GameSaveRequested = true;
                            ScreenManager.CamapaignSaveRequested = true;
                        }
                        else
                        {
                            ScreenManager.LocalPlayerData.TotalCashInjections += PlayerData.CashArray[ScreenManager.LocalGameData.CurrentLevel - 1] * ScreenManager.LocalPlayerData.RecentCashInjections;
                            ScreenManager.LocalPlayerData.RecentCashInjections = 0;
                            ScreenManager.AddScreen(new CampaignCompleteScreen(ScreenManager), null);
                            ExitScreen();
                        }
                    }
                    else
                    {
                        // Non-story modes end with a winning ending screen using the same
                        // best-score check as failure.
                        ScreenManager.AddScreen(new GameEndingScreen(networkSession, true, ScreenManager.LocalPlayerData.IsBestScore(ScreenManager.LocalGameData.GameMode, scene.EndTime, ScreenManager.LocalGameData.CurrentAmbushKills, networkSession != null), ScreenManager.LocalGameData.GameMode, scene.EndTime), null);
                        ScreenManager.LocalPlayerData.NeedsToBeSaved = true;
                        ScreenManager.GameSaveRequested = true;

                        ExitScreen();
                    }
                }
            }
            // Stored for the next frame's active-to-inactive check.
            previousActive = IsActive;
        }
        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Returns before the null check, so input is ignored during the waiting phase even if
            // it is null.
            if (!readyToBegin)
                return;
            if (input == null)
                throw new ArgumentNullException("input");

            if (ControllingPlayer != null)
            {
                if (ControllingPlayer != null)
                {
                    XInputHelper.Update(ScreenManager.Game, kbState, ControllingPlayer.Value);
                    HandlePlayerInput(input, ControllingPlayer.Value);
                }
            }
            else if (networkSession != null)
            {
                // Without a controlling player, each local gamer is handled in turn, stopping
                // after the first one that opens the pause menu.
                foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
                {
                    XInputHelper.Update(ScreenManager.Game, kbState, localGamer.SignedInGamer.PlayerIndex);
                    if (!HandlePlayerInput(input, localGamer.SignedInGamer.PlayerIndex))
                        break;
                }
            }
        }
        /// <summary>
        /// Handle user input
        /// </summary>
        /// <param name="input"></param>
        /// <param name="playerIndex"></param>
        private bool HandlePlayerInput(InputState input, PlayerIndex playerIndex)
        {
            // Returns false when it opened the pause menu, telling HandleInput to stop. The
            // scene's ControllingPlayer is switched to the gamer being processed.
            GamePadState gp = input.CurrentGamePadStates[(int)playerIndex];
            if (scene != null) scene.ControllingPlayer = playerIndex;

            bool gamePadDisconnected = !gp.IsConnected && input.GamePadWasConnected[(int)playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            if (input.IsPauseGame(playerIndex) || (gamePadDisconnected && (networkSession == null || (networkSession != null && networkSession.AllGamers.Count == 1))))
            {
                if (networkSession == null || (networkSession != null && networkSession.AllGamers.Count == 1))
                {
                    ScreenManager.ShutOffNoise();
                }
                ScreenManager.AddScreen(new PauseMenuScreen(networkSession, scene.Player), playerIndex);
                return false;
            }
            else
            {
                PlayerIndex player;
                if (input.IsNewButtonPress(Buttons.Start, playerIndex, out player))
                {
                    // The scores screen is offered only in a network session.
                    if (networkSession != null)
                        ScreenManager.AddScreen(new ScoresScreen(networkSession), playerIndex);
                }
                if (input.IsNewButtonPress(Buttons.X, playerIndex, out player))
                {
                    scene.Player.MiniRadarOn = !scene.Player.MiniRadarOn;
                }

                // Spawning in Practice mode is limited to the host or single player. It needs
                // fewer than 105 enemies, and fewer than 7 fighter formations unless
                // Spawner.PracticeShips is nonzero.
                if (input.IsNewButtonPress(Buttons.Y, playerIndex, out player) && ScreenManager.LocalGameData.GameMode == GameMode.Practice)
                {
                    if (networkSession == null || networkSession.IsHost)
                    {
                        if (scene.Enemies.Count < 105)
                        {
                            if (scene.NumFighterFormations < 7 || scene.Spawner.PracticeShips != 0)
                            {
                                scene.Spawner.SetFlagForSpawning();
                                scene.AudioManager.PlaySound("Chime2", .8f);
                            }
                            else
                            {
                                NotificationSystem.AddNotification("Too many fighter formations.", Vector2.Zero, Color.White, false, false, scene.Time);
                                ScreenManager.AudioManager.PlaySound("MenuError");
                            }
                        }
                        else
                        {
                            NotificationSystem.AddNotification("Can't spawn more than 100 ships.", Vector2.Zero, Color.White, false, false, scene.Time);
                            ScreenManager.AudioManager.PlaySound("MenuError");
                        }
                    }
                    else 
                    {
                        NotificationSystem.AddNotification("Only host can spawn enemies!", Vector2.Zero, Color.Red, false, false, scene.Time);
                        ScreenManager.AudioManager.PlaySound("MenuError");
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// DrawGlow() is run before the main render target is cleared and rendered. This
        /// ensures that theres something in scene to cast glow from. If it were run after,
        /// the entire scene would be fully glowing all the time.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void DrawGlow(GameTime gameTime)
        {
            // Draws no glow during the waiting phase, or while game data or the spawner is not
            // ready.
            if (readyToBegin)
            {
                if ((gameInProgress && !recieivedGameData) || !scene.Spawner.initialized)
                    return;
            }
            else
                return;
            scene.DrawGlow(ScreenManager.SpriteBatch);
        }

        public override void Draw(GameTime gameTime)
        {
            // Once play has begun but the spawner is not initialized, nothing is drawn. During the
            // waiting phase, drawing falls through to the waiting text.
            if ((gameInProgress && !recieivedGameData) || !scene.Spawner.initialized)
            {
                if (readyToBegin)
                    return;
            }
            if (readyToBegin)
            {
                // The starfield is drawn relative to the camera's position.
                starfield.Draw(Scene.camera.K.position);
                scene.DrawNormal(ScreenManager.SpriteBatch, gameTime);
            }
            else
            {
                if (networkSession != null)
                {
                    // The float Color constructor clamps components to 0..1, so the negative half
                    // of waitAlpha hides the text and it blinks.
                    Color color = new Color(1f, 1f, 1f, waitAlpha);
                    ScreenManager.SpriteBatch.Begin();
                    // Using half the measured string size as the origin centers the text on
                    // centerOfScreen.
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.MediumFont, "Waiting for other players...", ScreenManager.centerOfScreen, color, 0f, ScreenManager.MediumFont.MeasureString("Waiting for other players...") / 2, 1f, 0, 1f);
                    ScreenManager.SpriteBatch.End();
                }
            }
        }
        /// <summary>
        /// Every gamer advances the row even when silent, so each gamer keeps a fixed row in
        /// session order. This requires a non-null networkSession.
        /// </summary>
        public void DrawChatIcons(SpriteBatch spriteBatch)
        { 
            spriteBatch.Begin();

            Vector2 currentPosition = chatIconsPosition;

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                if (gamer.IsTalking)
                {
                    DrawGamer(gamer, currentPosition);
                }

                currentPosition.Y += ScreenManager.SmallFont.LineSpacing;
            }
            spriteBatch.End();
        }
        /// <summary>
        /// The icon is drawn at position plus (34, 12) and the name at position plus (68, 0). Local
        /// gamers are shown in yellow, others in white.
        /// </summary>
        void DrawGamer(NetworkGamer gamer, Vector2 position)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SmallFont;

            Vector2 textOffset = new Vector2(34, 0);

            // Draw the speaker icon.
            Vector2 iconOffset = new Vector2(0, 12);

            Vector2 iconPosition = position + iconOffset;

            iconPosition += textOffset;

            spriteBatch.Draw(isTalkingTexture, iconPosition, Color.Green);

            // Draw the player name.
            string gamertag = gamer.Gamertag;

            Color gamertagColor = gamer.IsLocal ? Color.Yellow : Color.White;

            spriteBatch.DrawString(font, gamertag, position + textOffset * 2, gamertagColor);
        }
        /// <summary>
        /// Reads the angle as a float and then the level as an int, the order the host writes them.
        /// It acknowledges to the host with this gamer's id and the gameInProgress flag. A screen
        /// joining a game in progress starts on receipt instead of waiting for a StartPacket.
        /// </summary>
        public void ReadAnglePacket()
        {
            ScreenManager.LocalGameData.CurrentLevelAngle = packetReader.ReadSingle();
            ScreenManager.LocalGameData.CurrentLevel = packetReader.ReadInt32();
            packetWriter.Write((byte)PacketType.AngleRecievedPacked);
            packetWriter.Write(networkSession.LocalGamers[0].Id);
            packetWriter.Write(gameInProgress);
            LocalNetworkGamer lgamer = networkSession.LocalGamers[0];
            lgamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, networkSession.Host);
            if (gameInProgress)
            {
                readyToBegin = true;
                ScreenManager.AudioManager.StopSong();
                ScreenManager.AudioManager.PlaySong("AbaddonMain", true);
            }
        }
        /// <summary>
        /// Answers a game data request with the same AnglePacket layout the host broadcasts, taken
        /// from the scene's data. A requester id not found in the session is ignored.
        /// </summary>
        public void ReadGameDataRequestPacket()
        {
            byte id = packetReader.ReadByte();
            NetworkGamer gamer = networkSession.FindGamerById(id);
            if (gamer == null)
                return;

            LocalNetworkGamer lgamer = networkSession.LocalGamers[0];
            packetWriter.Write((byte)PacketType.AnglePacket);
            packetWriter.Write(scene.LocalGameData.CurrentLevelAngle);
            packetWriter.Write(scene.LocalGameData.CurrentLevel);
            lgamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, gamer);
        }
        /// <summary>
        /// After the dropped message is accepted, the session is disposed and cleared, the screen
        /// exits, and the background and main menu are added.
        /// </summary>
        void ConfirmDroppedGameAccepted(object sender, PlayerIndexEventArgs e)
        {
            networkSession.Dispose();
            networkSession = null;
            ExitScreen();
            ScreenManager.AddScreen(new BackgroundScreen(), null);
            ScreenManager.AddScreen(new MainMenuScreen(), null);
        }
        #endregion
    }
}
