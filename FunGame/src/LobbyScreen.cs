/*
 * Runs the multiplayer lobby: it exchanges player profiles with the other gamers, lets local
 * players toggle ready, change mode and open profiles, and draws the squadron list. Update swaps
 * lobby packets with each remote gamer on its first call, replies once to any new sender, and
 * stores what arrives in remotePlayerData keyed by gamer Id. Draw and the input handlers read that
 * same dictionary. When everyone is ready, a countdown of about five seconds runs and the host
 * then starts the game. Every peer reacts to the session entering the Playing state by loading the
 * gameplay screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
namespace FunGame
{
    class LobbyScreen : GameScreen
    {
        /// <summary>
        /// Countdown length in seconds. A value just under 5 makes the first displayed whole second
        /// 4, so the digits shown run 4, 3, 2, 1.
        /// </summary>
        const double startTime = 4.999;
        NetworkSession networkSession;

        // Save content as member variables
        Texture2D isReadyTexture;
        Texture2D hasVoiceTexture;
        Texture2D isTalkingTexture;
        Texture2D voiceMutedTexture;
        Texture2D frameTexture;
        Texture2D gamerTexture;
        Texture2D bestBox;
        Texture2D selectionTexture;
        Texture2D leaderTexture;
        /// <summary>
        /// Drawn centred on the screen each frame, behind everything else.
        /// </summary>
        protected Texture2D backgroundTexture;

        /// <summary>
        /// Shown only while the local gamer is alone in the session and join-in-progress is on.
        /// </summary>
        string joinText = "Tired of waiting?  Players can join while you are playing!\n";
        /// <summary>
        /// The blank gap in the middle leaves room for the Guide button picture that Draw places
        /// over it.
        /// </summary>
        string joinText2 = "Press       to invite friends.";

        MenuEntry titleLabal;
        bool isCovered;

        /// <summary>
        /// Makes the initial profile broadcast in Update happen once for the life of this screen.
        /// </summary>
        bool initialLobbyPacketSent;
        PacketReader reader = new PacketReader();
        PacketWriter writer = new PacketWriter();
        /// <summary>
        /// Profiles of remote gamers, keyed by NetworkGamer.Id. Update adds an entry on the first
        /// lobby packet from a sender, and UpdateRemotePlayerData removes entries for gamers no
        /// longer in the session.
        /// </summary>
        Dictionary<int, PlayerData> remotePlayerData = new Dictionary<int, PlayerData>();

        /// <summary>
        /// Fixed screen coordinates for the mode frame, the gamer list and its best-score and
        /// selection boxes, in pixels.
        /// </summary>
        Vector2 framePosition = new Vector2(63, 72);
        Vector2 modeOffset = new Vector2(58, 176);
        Vector2 gamerPosition = new Vector2(713, 82);
        Vector2 gamerTextOffset = new Vector2(54, 6);
        Vector2 bestBoxOffset = new Vector2(340, 0);
        Vector2 selectionBoxOffset = new Vector2(-10, -10);

        /// <summary>
        /// Row index into networkSession.AllGamers of the highlighted gamer, used by the
        /// RightShoulder profile view. Update clamps it when gamers leave.
        /// </summary>
        int selectionIndex;

        /// <summary>
        /// Only decremented while countingDown is set. Update resets it to startTime each time
        /// everyone becomes ready.
        /// </summary>
        double countDownTime = startTime;
        /// <summary>
        /// Whole-second part of countDownTime from the previous frame, compared in Update to tick a
        /// sound once per second.
        /// </summary>
        int previousSecond;
        bool countingDown;

        /// <summary>
        /// One slot per power orb level, filled in LoadContent. The enum must therefore have no
        /// more than five members.
        /// </summary>
        Texture2D[] powerOrbTextures = new Texture2D[5];

        /// <summary>
        /// Separate writer used only for score replies, so it never mixes with the lobby packets
        /// built in writer.
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();

        /// <summary>
        /// Constructs the lobby screen.
        /// </summary>
        public LobbyScreen(NetworkSession networkSession)
        {
            // Kept for the whole screen and used by every method, starting with LoadContent.
            this.networkSession = networkSession;

            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);

            // Created here but not drawn by this screen's Draw.
            titleLabal = new MenuEntry("LOBBY");
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            // Subscribed before any drawing, so every gamer joining from now on is sent this
            // player's lobby packet by GamerJoined.
            networkSession.GamerJoined += GamerJoined;
            networkSession.LocalGamers[0].SignedInGamer.Presence.PresenceMode = (GamerPresenceMode)43;

            // Only the host may write session properties. It marks the session as being in the
            // initial lobby for all peers.
            if ((networkSession != null) && (networkSession.IsHost))
            {
                networkSession.SessionProperties[(int)SessionProperty.CurrentNetworkState] = (int)CurrentNetworkState.InitialLobby;
            }

            isReadyTexture = content.Load<Texture2D>("chat_ready");
            hasVoiceTexture = content.Load<Texture2D>("chat_able");
            isTalkingTexture = content.Load<Texture2D>("chat_talking");
            voiceMutedTexture = content.Load<Texture2D>("chat_mute");

            backgroundTexture = content.Load<Texture2D>("Images/lobbyBackground");
            frameTexture = content.Load<Texture2D>("Images/lobbyFrame");
            gamerTexture = content.Load<Texture2D>("Images/gamerbacking");
            selectionTexture = content.Load<Texture2D>("Images/selectionBox");
            bestBox = content.Load<Texture2D>("Images/bestBox");
            leaderTexture = content.Load<Texture2D>("Images/squadLeaderAura");

            // Loads "images/PowerOrb1", "images/PowerOrb2" and so on, one for each PowerOrbLevels
            // value, into consecutive slots.
            for (int i = 0; i < Extensions.GetEnumLength(typeof(SharedContent.PowerOrbLevels)); i++)
            {
                powerOrbTextures[i] = ScreenManager.Game.Content.Load<Texture2D>("images/PowerOrb" + (i + 1).ToString());
            }
        }

        /// <summary>
        /// Updates the state of this lobby screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen, bool stillActive)
        {
            // The base update must run first because it advances the transition state that Draw
            // reads.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);

            // The game can crash if the screen is still active
            if (networkSession.LocalGamers.Count == 0)
            {
                // Every later step indexes LocalGamers[0], so the update stops here when no local
                // gamer remains.
                return;
            }

            if (countingDown)
            {
                // Example: at 60 frames per second each frame removes about 0.0167. Going from
                // 4.999, the value passes 4.0 after about 60 frames, (int) changes from 4 to 3 and
                // the sound below plays.
                countDownTime -= gameTime.ElapsedGameTime.TotalSeconds;

                if (previousSecond != (int)countDownTime)
                {
                    ScreenManager.AudioManager.PlaySound("MenuChange");
                }
            }

            // Updated every frame, even when not counting down, so the comparison above only fires
            // on a genuine change of whole second.
            previousSecond = (int)countDownTime;

            isCovered = otherScreenHasFocus;

            // Gamers may have left since the last frame. Clamping keeps selectionIndex a valid row
            // for HandleInput and Draw, since AllGamers still holds at least the local gamer here.
            if (selectionIndex >= networkSession.AllGamers.Count)
            {
                selectionIndex = networkSession.AllGamers.Count - 1;
            }

            // On the first update the power orb inventory is reset, then one reliable lobby
            // packet, a type byte followed by the local profile, goes to each remote gamer already
            // in the session.
            if (!initialLobbyPacketSent)
            {
                ScreenManager.LocalPlayerData.ResetPowerOrbIventory();

                foreach (NetworkGamer gamer in networkSession.RemoteGamers)
                {
                    writer.Write((byte)PacketType.LobbyPacket);

                    ScreenManager.LocalPlayerData.WriteLobbyPacket(writer);

                    networkSession.LocalGamers[0].SendData(writer, SendDataOptions.Reliable, gamer);
                }

                initialLobbyPacketSent = true;
            }


            // Drains every packet queued for the first local gamer this frame. The first byte of
            // each packet selects how the rest is read.
            while (networkSession.LocalGamers[0].IsDataAvailable)
            {
                NetworkGamer sender;

                try
                {
                    networkSession.LocalGamers[0].ReceiveData(reader, out sender);

                    PacketType packetType = (PacketType)reader.ReadByte();

                    if (packetType == PacketType.LobbyPacket)
                    {
                        // A fresh PlayerData is parsed for every lobby packet, so the reader
                        // always consumes the whole profile even when it is then discarded.
                        PlayerData playerData = new PlayerData();

                        playerData.PopulateFromLobbyPacket(reader, ScreenManager.Game.Content);

                        // Only the first profile from a sender is stored and answered. Answering
                        // just once lets both sides learn each other's profile without replies
                        // bouncing back and forth forever.
                        if (!remotePlayerData.ContainsKey(sender.Id))
                        {
                            remotePlayerData.Add(sender.Id, playerData);

                            writer.Write((byte)PacketType.LobbyPacket);

                            ScreenManager.LocalPlayerData.WriteLobbyPacket(writer);

                            networkSession.LocalGamers[0].SendData(writer, SendDataOptions.Reliable, sender);
                        }
                    }

                    // A score request is answered straight back to the requesting gamer with the
                    // local gamer's current score.
                    if (packetType == PacketType.ScoreRequestPacket)
                    {
                        ScreenManager.LocalGameData.MultiplayerScores.WriteCurrentScorePacket(packetWriter, networkSession.LocalGamers[0].Id);

                        networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable, sender);
                    }
                    else if (packetType == PacketType.CurrentScorePacket)
                    {
                        ScreenManager.LocalGameData.MultiplayerScores.ReadCurrentScorePacket(reader);
                    }
                }
                catch { }
            }

            // Recomputed every frame from the local gamer and all known remote profiles. DrawGamer
            // reads the resulting LeaderID to mark the leader.
            ScreenManager.LocalPlayerData.ObtainLeaderID(remotePlayerData, networkSession.LocalGamers[0]); 

            // Runs after receiving, so profiles of gamers who have just left are pruned before
            // Draw and HandleInput look them up.
            UpdateRemotePlayerData();

            // Starts the countdown on the frame everyone becomes ready. Resetting both
            // countDownTime and previousSecond here keeps the tick from sounding on the very next
            // update.
            if ((networkSession.IsEveryoneReady) && (!countingDown))
            {
                countingDown = true;

                ScreenManager.AudioManager.PlaySound("MenuChange");

                countDownTime = startTime;
                previousSecond = (int)countDownTime;
            }

            // Any gamer un-readying stops the countdown. The time is not restored until everyone
            // is ready again.
            if ((!networkSession.IsEveryoneReady) && (countingDown))
            {
                countingDown = false;
            }

            if (!IsExiting)
            {
                // Every peer, host or not, follows the session into Playing. Data is reset and the
                // game mode is copied from the session property before the gameplay screen is
                // built.
                if (networkSession.SessionState == NetworkSessionState.Playing)
                {
                    networkSession.LocalGamers[0].SignedInGamer.Presence.PresenceMode = (GamerPresenceMode)45;

                    ScreenManager.ResetData();

                    ScreenManager.LocalGameData.GameMode = (GameMode)networkSession.SessionProperties[(int)SessionProperty.GameMode].Value;

                    GameplayScreen gameplayScreen = new GameplayScreen(networkSession, false);

                    LoadingScreen.Load(ScreenManager, true, ControllingPlayer, false, gameplayScreen);
                }
                else if (networkSession.IsHost)
                {
                    // Only the host calls StartGame, once the countdown has run out. The leader is
                    // recomputed right before so it reflects the latest profiles.
                    if (countDownTime <= 0)
                    {
                        ScreenManager.LocalPlayerData.ObtainLeaderID(remotePlayerData, networkSession.LocalGamers[0]);    

                        networkSession.StartGame();
                    }
                }
            }
        }

        /// <summary>
        /// Lets each one of the local players in the session
        /// individually control their ready status.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Each local gamer's input is read with its own PlayerIndex, so split-screen players
            // each control their own ready state.
            for (int i = 0; i < networkSession.LocalGamers.Count; ++i)
            {
                LocalNetworkGamer gamer = networkSession.LocalGamers[i];

                PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;

                if (input.IsMenuSelect(playerIndex, out playerIndex))
                {
                    HandleMenuSelect(gamer);
                }

                // Y toggles join-in-progress, but only for the host.
                if (input.IsNewButtonPress(Buttons.Y, playerIndex, out playerIndex))
                {
                    if (gamer.IsHost)
                    {
                        networkSession.AllowJoinInProgress = !networkSession.AllowJoinInProgress;
                    }
                }

                // Opens the profile of the highlighted gamer. The local gamer uses
                // LocalPlayerData, and a remote gamer needs a received profile, otherwise nothing
                // opens.
                if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex, out playerIndex))
                {
                    PlayerData playerData = null;

                    byte id = networkSession.AllGamers[selectionIndex].Id;

                    if (networkSession.LocalGamers[0].Id == id)
                    {
                        playerData = ScreenManager.LocalPlayerData;
                    }
                    else if (remotePlayerData.ContainsKey(id))
                    {
                        playerData = remotePlayerData[id];
                    }

                    if (playerData != null)
                    {
                        PilotProfileScreen pilotProfileScreen = new PilotProfileScreen(networkSession.AllGamers[selectionIndex], playerData);
                        ScreenManager.AddScreen(pilotProfileScreen, playerIndex);
                    }
                }

                if (input.IsMenuUp(playerIndex))
                {
                    MoveMenuUp();
                }

                if (input.IsMenuDown(playerIndex))
                {
                    MoveMenuDown();
                }

                // X cycles the game mode through 0 to 4 for a host who is not yet ready. A missing
                // property or a value of 4 or more wraps to 0, so 4 becomes 0 and 2 becomes 3. The
                // new mode is mirrored into LocalGameData.
                if (input.IsNewButtonPress(Buttons.X, playerIndex, out playerIndex))
                {
                    if ((gamer.IsHost) && (!gamer.IsReady))
                    {
                        if ((networkSession.SessionProperties[(int)SessionProperty.GameMode] >= 4) || (networkSession.SessionProperties[(int)SessionProperty.GameMode] == null))
                        {
                            networkSession.SessionProperties[(int)SessionProperty.GameMode] = 0;
                        }
                        else
                        {
                            networkSession.SessionProperties[(int)SessionProperty.GameMode]++;
                        }
                        ScreenManager.LocalGameData.GameMode = (GameMode)networkSession.SessionProperties[(int)SessionProperty.GameMode].Value;
                    }
                }
                else if (input.IsMenuCancel(playerIndex, out playerIndex))
                {
                    // Exit the session.
                    HandleMenuCancel(gamer);
                }
            }
        }

        /// <summary>
        /// Finds a remotePlayerData key with no matching gamer in AllGamers and removes it. Removal
        /// happens after the loop because the dictionary cannot change while it is being
        /// enumerated. Only one stale key goes per call, so several departures clear over
        /// successive frames.
        /// </summary>
        void UpdateRemotePlayerData()
        {
            int id = -1;

            foreach (KeyValuePair<int, PlayerData> data in remotePlayerData)
            {
                bool hasNetworkGamerId = false;

                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    if (data.Key == gamer.Id)
                    {
                        hasNetworkGamerId = true;
                    }
                }

                if (!hasNetworkGamerId)
                {
                    id = data.Key;
                }
            }

            if (id >= 0)
            {
                remotePlayerData.Remove(id);
            }
        }

        /// <summary>
        /// Handles the "ready" button being pressed.
        /// </summary>
        void HandleMenuSelect(LocalNetworkGamer gamer)
        {
            // Readiness can only change while the session is still in the Lobby state.
            if (networkSession.SessionState == NetworkSessionState.Lobby)
            {
                gamer.IsReady = !gamer.IsReady;
            }
        }

        //send playerdata message when gamers join
        public void GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            // Sends the local profile to the gamer who just joined, so a newcomer learns about
            // players already here.
            writer.Write((byte)PacketType.LobbyPacket);

            ScreenManager.LocalPlayerData.WriteLobbyPacket(writer);

            networkSession.LocalGamers[0].SendData(writer, SendDataOptions.Reliable, e.Gamer);
        }

        /// <summary>
        /// Event handler for when the host selects ok on the 
        /// "are you sure you want to start" message box.
        /// </summary>
        void ConfirmStartGameMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Checks the state again because the session may already have started by the time the
            // box is accepted.
            if (networkSession.SessionState == NetworkSessionState.Lobby)
            {
                networkSession.StartGame();
            }
        }

        /// <summary>
        /// Handles the "back" button being pressed.
        /// </summary>
        void HandleMenuCancel(LocalNetworkGamer gamer)
        {
            PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;

            // Leaving is handed to NetworkSessionComponent with the index of the gamer who pressed
            // back.
            NetworkSessionComponent.LeaveSession(ScreenManager, playerIndex);
        }

        /// <summary>
        /// Draws the lobby screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont mediumFont = ScreenManager.MediumFont;
           
            Vector2 position = ScreenManager.centerOfScreen - new Vector2(380, 200);

            // Animate the entry and exit of the list of players.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Darken down any other screens that were drawn before this one.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 5 / 6);

            spriteBatch.Begin();

            //Draw backgrounds
            spriteBatch.Draw(backgroundTexture, ScreenManager.centerOfScreen, null, Color.White, 0f, new Vector2(backgroundTexture.Width / 2, backgroundTexture.Height / 2), 1, SpriteEffects.None, 0);

            // Mode art is drawn slightly see-through. Taking the minimum with TransitionAlpha lets
            // it fade with the screen but never exceed an alpha of 212.
            Color color = new Color(255, 255, 255, 212);

            color.A = Math.Min(color.A, TransitionAlpha);

            // The mode is read from the session property each frame, so non-host peers see the
            // host's changes to the mode.
            GameMode gameMode = (GameMode)networkSession.SessionProperties[(int)SessionProperty.GameMode].Value;

            Texture2D mode = AbaddonContent.GetModeTexture(gameMode);

            spriteBatch.Draw(mode, framePosition + modeOffset, null, color, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);

            spriteBatch.Draw(frameTexture, framePosition, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);

            if ((networkSession.AllGamers.Count == 1) && (networkSession.AllowJoinInProgress))
            {
                spriteBatch.DrawString(mediumFont, joinText, ScreenManager.centerOfScreen + new Vector2(220, 40), FadeAlphaDuringTransition(Color.White), 0, mediumFont.MeasureString(joinText) / 2, 1f, SpriteEffects.None, 0);
            }

            // The second line and the Guide button picture appear only for PlayerMatch or Ranked
            // sessions, on top of the same conditions as the first join line.
            if ((networkSession.AllGamers.Count == 1) && (networkSession.AllowJoinInProgress) && ((networkSession.SessionType == NetworkSessionType.PlayerMatch) || (networkSession.SessionType == NetworkSessionType.Ranked)))
            {
                spriteBatch.DrawString(mediumFont, joinText2, ScreenManager.centerOfScreen + new Vector2(0, 50) + new Vector2(220, 40), FadeAlphaDuringTransition(Color.White), 0, mediumFont.MeasureString(joinText2) / 2, 1f, SpriteEffects.None, 0);

                spriteBatch.Draw(AbaddonContent.Guide, ScreenManager.centerOfScreen + new Vector2(-80, 30) + new Vector2(218, 40), null, Color.White, 0, Vector2.Zero, .25f, SpriteEffects.None, 1);
            }

            spriteBatch.DrawString(mediumFont, "Mode: " + gameMode.ToString(), framePosition + new Vector2(26, 26), FadeAlphaDuringTransition(Color.White));

            TabMenuLabel description = new TabMenuLabel(Color.White, ScreenManager.LocalGameData.GetModeDescription(gameMode), 0, this);

            description.Position = framePosition + new Vector2(26, 78);
            description.LineWidth = 400;

            description.Draw(gameTime);

            // The number is hidden once countDownTime drops to 1 or below, so 0 is never shown.
            if ((countingDown) && (countDownTime > 1))
            {
                spriteBatch.DrawString(ScreenManager.BigFont, ((int)countDownTime).ToString(), framePosition + modeOffset + new Vector2(175, 160), FadeAlphaDuringTransition(Color.White), 0, ScreenManager.BigFont.MeasureString(((int)countDownTime).ToString()) / 2, 1f, SpriteEffects.None, 0);
            }

            int j = 0;

            Vector2 gamerLocation = gamerPosition;

            // Rows are 50 pixels apart. After the eighth gamer the list moves to a second column
            // 433 pixels to the right, starting at Y = 150.
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                DrawGamer(gamer, gamerLocation);

                if (++j == 8)
                {
                    gamerLocation.X += 433;
                    gamerLocation.Y = 150;
                }
                else
                {
                    gamerLocation.Y += 50;
                }
            }

            // The box is placed selectionIndex rows of 50 pixels below the first row.
            spriteBatch.Draw(selectionTexture, gamerPosition + selectionBoxOffset + selectionIndex * new Vector2(0, 50), Color.White);

            string readyInfo = "Ready:";

            // With no remote gamers, pressing A goes straight to the start countdown, so the label
            // reads "Start:".
            if (networkSession.RemoteGamers.Count == 0)
            {
                readyInfo = "Start:";
            }


            // Places the ready header one row below the last remote gamer. Example: with 2 remote
            // gamers the Y is 82 + 3 × 50 = 232.
            Vector2 headerPosition = new Vector2(1000, gamerPosition.Y + (networkSession.RemoteGamers.Count + 1) * 50);


            // Practice and Deathmatch show no best scores or leader key, and the header shifts
            // left by 46 pixels.
            if ((gameMode == GameMode.Practice) || (gameMode == GameMode.Deathmatch))
            {
                headerPosition.X -= 46;
            }
            else
            {
                TabMenuLabel highScoreLabal = new TabMenuLabel(new Color(0, 124, 156), "Best:", 0, this);
                highScoreLabal.Color = new Color(203, 252, 254);

                highScoreLabal.Position = new Vector2(1083, 48);
                highScoreLabal.DrawLobby(gameTime);

                spriteBatch.Draw(leaderTexture, headerPosition - new Vector2(300, 16), null, FadeAlphaDuringTransition(Color.White), 0, Vector2.Zero, .3f, SpriteEffects.None, 1);

                TabMenuLabel squadLeader = new TabMenuLabel(new Color(0, 124, 156), ": Leader", 0, this);
                squadLeader.Color = new Color(203, 252, 254);

                squadLeader.Position = headerPosition - new Vector2(224, 0);
                squadLeader.DrawLobby(gameTime);
            }



            // Button prompts are hidden while another screen, such as a pilot profile, has focus.
            if (!isCovered)
            {
                TabMenuLabel readyLabel = new TabMenuLabel(new Color(0, 124, 156), readyInfo, 0, this);
                readyLabel.Color = new Color(203, 252, 254);

                readyLabel.Position = headerPosition;

                readyLabel.DrawLobby(gameTime);

                TabMenuPicture ready = new TabMenuPicture(new Vector2(32, 32), 0, this);
                ready.Texture = AbaddonContent.A;

                ready.Position = readyLabel.Position + new Vector2(readyLabel.GetWidthLobby(this) + 5, 4);

                ready.Draw(gameTime);

                TabMenuLabel leaveLabel = new TabMenuLabel(new Color(0, 124, 156), "Leave:", 0, this);
                leaveLabel.Color = new Color(203, 252, 254);

                leaveLabel.Position = new Vector2(1046, 624);

                leaveLabel.DrawLobby(gameTime);

                TabMenuPicture leave = new TabMenuPicture(new Vector2(32, 32), 0, this);
                leave.Texture = AbaddonContent.B;

                leave.Position = leaveLabel.Position + new Vector2(leaveLabel.GetWidthLobby(this) + 5, 4);

                leave.Draw(gameTime);

                TabMenuLabel pilotProfile = new TabMenuLabel(new Color(0, 124, 156), "View Pilot Profile:", 0, this);
                pilotProfile.Color = new Color(203, 252, 254);

                pilotProfile.Position = new Vector2(730, 624);

                pilotProfile.DrawLobby(gameTime);

                TabMenuPicture pilotPicture = new TabMenuPicture(new Vector2(76, 32), 0, this);
                pilotPicture.Texture = AbaddonContent.RightShoulder;

                pilotPicture.Position = pilotProfile.Position + new Vector2(pilotProfile.GetWidthLobby(this) + 5, 4);

                pilotPicture.Draw(gameTime);

                // Only the host sees the change-mode and join-in-progress prompts, matching the X
                // and Y checks in HandleInput.
                if ((networkSession != null) && (networkSession.LocalGamers[0].IsHost))
                {
                    TabMenuLabel modeLabel = new TabMenuLabel(new Color(0, 124, 156), "Change Mode:", 0, this);
                    modeLabel.Color = new Color(203, 252, 254);

                    modeLabel.Position = new Vector2(188, 538);

                    modeLabel.DrawLobby(gameTime);

                    TabMenuPicture modePicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
                    modePicture.Texture = AbaddonContent.X;

                    modePicture.Position = modeLabel.Position + new Vector2(modeLabel.GetWidthLobby(this) + 5, 4);

                    modePicture.Draw(gameTime);

                    TabMenuLabel joinLabel;

                    if (!networkSession.AllowJoinInProgress)
                    {
                        joinLabel = new TabMenuLabel(new Color(0, 124, 156), "Join In Progress (Currently Off):", 0, this);
                        joinLabel.Color = new Color(203, 252, 254);

                        joinLabel.Position = new Vector2(128, 624);

                        joinLabel.DrawLobby(gameTime);
                    }
                    else
                    {
                        joinLabel = new TabMenuLabel(new Color(0, 124, 156), "Join In Progress (Currently On):", 0, this);
                        joinLabel.Color = new Color(203, 252, 254);

                        joinLabel.Position = new Vector2(128, 624);

                        joinLabel.DrawLobby(gameTime);
                    }

                    TabMenuPicture joinPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
                    joinPicture.Texture = AbaddonContent.Y;

                    joinPicture.Position = joinLabel.Position + new Vector2(joinLabel.GetWidthLobby(this) + 5, 4);

                    joinPicture.Draw(gameTime);
                }
            }

            TabMenuLabel squadLabel = new TabMenuLabel(new Color(0, 124, 156), "SQUADRON", 0, this);
            squadLabel.Color = new Color(203, 252, 254);

            squadLabel.Position = new Vector2(834, 48);

            squadLabel.DrawLobby(gameTime);

            spriteBatch.End();
        }

        /// <summary>
        /// Helper draws the gamertag and ready status of 
        /// a single gamer who is in the session.
        /// </summary>
        void DrawGamer(NetworkGamer gamer,
                       Vector2 position)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont mediumFont = ScreenManager.MediumFont;

            string gamerTag = gamer.Gamertag;

            // Width of the tag plus a space places the voice icon just right of the name. Y is
            // forced to 6 so the icon's height does not depend on the font.
            Vector2 gamerTagMeasureTape = mediumFont.MeasureString(gamerTag + " ");
            gamerTagMeasureTape.Y = 6;

            // Draw the gamertag.
            Color gamerTagColor = gamer.IsLocal ? Color.Yellow : Color.White;

            spriteBatch.Draw(gamerTexture, position, Color.White);

            // Marks the gamer whose Id matches LeaderID with the leader aura, offset up and to the
            // left of the row.
            if (ScreenManager.LocalPlayerData.LeaderID == gamer.Id)
            {
                spriteBatch.Draw(leaderTexture, position - new Vector2(82, 14), null, FadeAlphaDuringTransition(Color.White), 0, Vector2.Zero, .3f, SpriteEffects.None, 1);
            }

            spriteBatch.DrawString(mediumFont, gamerTag, position + gamerTextOffset, FadeAlphaDuringTransition(gamerTagColor));

            PlayerData playerData = null;

            // Rank and best score appear only once a profile is known. Local gamers use
            // LocalPlayerData, and remote gamers need an entry received in Update.
            if ((remotePlayerData.ContainsKey(gamer.Id)) || (gamer.IsLocal))
            {
                if (gamer.IsLocal)
                {
                    playerData = ScreenManager.LocalPlayerData;
                }
                else
                {
                    playerData = remotePlayerData[gamer.Id];
                }

                // RankIndex picks the icon, which is scaled into a 50 × 50 square at the row's
                // top-left corner.
                Texture2D rankIcon = AbaddonContent.rankTextures[playerData.RankIndex()];

                spriteBatch.Draw(rankIcon, new Rectangle((int)position.X, (int)position.Y, 50, 50), Color.White);

                // Draw high score
                GameMode gameMode = (GameMode)networkSession.SessionProperties[(int)SessionProperty.GameMode].Value;

                if ((gameMode != GameMode.Deathmatch) && (gameMode != GameMode.Practice))
                {
                    spriteBatch.Draw(bestBox, position + bestBoxOffset, Color.White);

                    string score = playerData.BestScoreString(gameMode, true);
                    Vector2 middle = mediumFont.MeasureString(score) / 2;
                    Vector2 origin = new Vector2(bestBox.Width, bestBox.Height) / 2;
                    // Centres the score text inside bestBox by adding half the box size and
                    // subtracting half the text size, then nudges it 6 pixels down.
                    spriteBatch.DrawString(mediumFont, score, position + bestBoxOffset + origin - middle + new Vector2(0, 6), Color.White);
                }
            }



            // Draw ready status.
            Vector2 readyPosition = position + new Vector2(299, 11);

            // The same icon is tinted lime when the gamer is ready and white when not.
            if (gamer.IsReady)
            {
                spriteBatch.Draw(isReadyTexture, readyPosition, FadeAlphaDuringTransition(Color.Lime));
            }
            else
            {
                spriteBatch.Draw(isReadyTexture, readyPosition, FadeAlphaDuringTransition(Color.White));
            }

            // Draw VOIP status.
            if (gamer.IsMutedByLocalUser)
            {
                spriteBatch.Draw(voiceMutedTexture, position + gamerTextOffset + gamerTagMeasureTape, FadeAlphaDuringTransition(Color.Red));
            }
            else if (gamer.IsTalking)
            {
                spriteBatch.Draw(isTalkingTexture, position + gamerTextOffset + gamerTagMeasureTape, FadeAlphaDuringTransition(Color.Yellow));
            }
            else if (gamer.HasVoice)
            {
                spriteBatch.Draw(hasVoiceTexture, position + gamerTextOffset + gamerTagMeasureTape, FadeAlphaDuringTransition(Color.White));
            }
        }

        /// <summary>
        /// Handles fading graphics out during screen transitions.
        /// </summary>
        Color FadeAlphaDuringTransition(Color color)
        {
            // Keeps the colour's RGB and replaces its alpha with the screen's TransitionAlpha, so
            // the item fades with the transition.
            return new Color(color.R, color.G, color.B, TransitionAlpha);
        }

        /// <summary>
        /// A method to move the menu position down.
        /// </summary>
        public void MoveMenuDown()
        {
            int menuCount = networkSession.AllGamers.Count;

            // Moving down from the last row wraps to row 0.
            if (selectionIndex < (menuCount - 1))
            {
                ++selectionIndex;
            }
            else
            {
                selectionIndex = 0;
            }
        }

        /// <summary>
        /// A method to move the menu position up.
        /// </summary>
        public void MoveMenuUp()
        {
            // Moving up from row 0 wraps to the last gamer.
            if (selectionIndex > 0)
            {
                selectionIndex--;
            }
            else
            {
                selectionIndex = networkSession.AllGamers.Count - 1;
            }
        }
    }
}
