/*
 * Runs the between-levels screen: a tabbed popup over a drifting starfield, with a status briefing
 * and six buy or inventory menus, that in a network session also moves every gamer to the next
 * level together. The constructor builds the menus and tab entries, and LoadContent loads
 * textures, fills the status tab for the current level and, on the host, publishes the level and
 * state to the session properties. Each Update reads incoming packets, records who is ready and
 * whose scores have arrived, asks again for missing scores, and on the host starts the next level
 * once every gamer is ready. Selecting the status entry or pressing cancel moves on, ending at the
 * main menu once level 3 is reached.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace FunGame
{
    /// <summary>
    /// Tabbed popup shown between levels; the base class owns guiItems, tabMenuEntries and
    /// selectedTabEntry, which this screen fills and reads.
    /// </summary>
    internal class LevelTransitionScreen : TabMenuScreen
    {
        /// <summary>
        /// Seconds after which the host's status prompt reads "Force Start" and selecting it starts
        /// the level without waiting; at about 60 updates a second that is roughly 1200 frames.
        /// </summary>
        private const float forceStartTime = 20f;

        #region gui items
        /// <summary>
        /// Each buy menu is built with a number from 1 to 6, which matches its tab's position in
        /// tabMenuEntries, where STATUS sits at 0 like the status labels.
        /// </summary>
        ShipBuyListMenu shipMenu;
        GunBuyListMenu gunMenu;
        TurretBuyListMenu turretMenu;
        Ability1BuyListMenu abilityMenu1;
        Ability2BuyListMenu abilityMenu2;
        OrbInventoryMenu orbMenu;

        #endregion

        /// <summary>
        /// Kept as a field because Draw compares the selected tab against it to decide whether to
        /// show the gamer list and the select prompt.
        /// </summary>
        private MenuEntry statusEntry;
        private Starfield starfield;
        /// <summary>
        /// Offset passed to the starfield on every draw; Update adds (50, 50) to it each frame so
        /// the stars drift diagonally.
        /// </summary>
        private Vector2 starPos = Vector2.Zero;
        private Texture2D commanderTexture;

        /// <summary>
        /// Top-left of the first briefing paragraph; later paragraphs are placed below it by adding
        /// the measured heights of the earlier ones.
        /// </summary>
        private Vector2 levelInfoStartPos = new Vector2(260, 260);   //store the start position for these guys so they can flow into each other

        #region multiplayer variables
        //multiplayer 
        private Vector2 networkGamerPos = new Vector2(260, 462);
        /// <summary>
        /// Null in single player; every multiplayer branch in this screen is gated on this being
        /// non-null.
        /// </summary>
        private NetworkSession networkSession = null;
        /// <summary>
        /// One reader and one writer serve every send and receive, so a packet is written and sent
        /// before the next one is started.
        /// </summary>
        private PacketReader packetReader = new PacketReader();
        private PacketWriter packetWriter = new PacketWriter();
        private bool allGamerScoresRecieved = false;
        /// <summary>
        /// Holds the Id of each remote gamer whose current score packet arrived; Update keeps
        /// asking any remote gamer not in this list.
        /// </summary>
        private List<byte> gamerScoresRecieved = new List<byte>();  //a list of gamer scores received, once all remote players are accounted for, move forward
        /// <summary>
        /// Seconds accumulated from ElapsedGameTime since the screen was created, compared against
        /// forceStartTime.
        /// </summary>
        private float totalTime = 0f;   //keep track of the total game play time, we can switch the "ready" to "force start" after some time

        //ready to continue textures
        private List<byte> gamersReady = new List<byte>();
        /// <summary>
        /// Icons drawn beside each gamer tag: one for ready, three for voice state.
        /// </summary>
        private Texture2D isReadyTexture;

        //voice
        private Texture2D hasVoiceTexture;
        private Texture2D isTalkingTexture;
        private Texture2D voiceMutedTexture;

        #endregion

        /// <summary>
        /// Pass null for single player. Menus and tab entries are created here, before content is
        /// loaded, and their textures are loaded later in LoadContent.
        /// </summary>
        public LevelTransitionScreen(NetworkSession networkSession)
        {
            this.networkSession = networkSession;
            
            // Marked as a popup that may share the screen stack with other active screens, with a
            // half-second fade-in.
            IsPopup = true;
            AllowsMultipleActive = true;
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);

            // All six menus share one position, centerOfScreen minus (380, 200); with a center of
            // (640, 360) that would be (260, 160).
            shipMenu = new ShipBuyListMenu(1, this);
            shipMenu.Position = ScreenManager.centerOfScreen - new Vector2(380f, 200f);
            guiItems.Add(shipMenu);

            gunMenu = new GunBuyListMenu(2, this);
            gunMenu.Position = ScreenManager.centerOfScreen - new Vector2(380f, 200f);
            guiItems.Add(gunMenu);

            turretMenu = new TurretBuyListMenu(3, this);
            turretMenu.Position = ScreenManager.centerOfScreen - new Vector2(380f, 200f);
            guiItems.Add(turretMenu);

            abilityMenu1 = new Ability1BuyListMenu(4, this);
            abilityMenu1.Position = ScreenManager.centerOfScreen - new Vector2(380f, 200f);
            guiItems.Add(abilityMenu1);

            abilityMenu2 = new Ability2BuyListMenu(5, this);
            abilityMenu2.Position = ScreenManager.centerOfScreen - new Vector2(380f, 200f);
            guiItems.Add(abilityMenu2);

            orbMenu = new OrbInventoryMenu(true, 6, this);
            orbMenu.Position = ScreenManager.centerOfScreen - new Vector2(380f, 200f);
            guiItems.Add(orbMenu);

            // Tab labels in order; their order in tabMenuEntries is the tab index, so STATUS is
            // index 0 and POWER ORBS is index 6.
            statusEntry = new MenuEntry("STATUS");
            var shipsEntry = new MenuEntry("SHIPS");
            var gunsEntry = new MenuEntry("FIXED GUNS");
            var turretsEntry = new MenuEntry("TURRETS");
            var ability1Entry = new MenuEntry("LB ABILITY");
            var ability2Entry = new MenuEntry("RB ABILITY");
            var orbsEntry = new MenuEntry("POWER ORBS");

            statusEntry.UseLargeFont = false;
            // Only the status entry has a Selected handler; selecting it is what continues to the
            // next level or ends the game.
            statusEntry.Selected += OnSelectEntry;
            shipsEntry.UseLargeFont = false;
            gunsEntry.UseLargeFont = false;
            turretsEntry.UseLargeFont = false;
            ability1Entry.UseLargeFont = false;
            ability2Entry.UseLargeFont = false;
            orbsEntry.UseLargeFont = false;

            // Adding in this order keeps each entry's index equal to the number given to its menu
            // above.
            tabMenuEntries.Add(statusEntry);
            tabMenuEntries.Add(shipsEntry);
            tabMenuEntries.Add(gunsEntry);
            tabMenuEntries.Add(turretsEntry);
            tabMenuEntries.Add(ability1Entry);
            tabMenuEntries.Add(ability2Entry);
            tabMenuEntries.Add(orbsEntry);
        }

        /// <summary>
        /// Order matters: the commander texture must be loaded before SetupStatusScreen, because
        /// that method copies the texture reference into a picture item when it builds it.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // The starfield uses a faint colour pair (alpha 0.45 and 0.15) so it stays behind the
            // menus.
            starfield = new Starfield(starPos, new Vector4(1f, 1f, 1f, 0.45f), new Vector4(1f, 1f, 1f, 0.15f), ScreenManager.GraphicsDevice, ScreenManager.Game.Content, 0, GameMode.Story);
            commanderTexture = ScreenManager.Game.Content.Load<Texture2D>("Images/FaceCommander");

            // Builds the briefing for the level just reached; only levels 1 and 2 get text beyond
            // the heading.
            SetupStatusScreen(ScreenManager.LocalGameData.CurrentLevel);


            //multiplayer
            isReadyTexture = ScreenManager.Game.Content.Load<Texture2D>("chat_ready");
            
            hasVoiceTexture = ScreenManager.Game.Content.Load<Texture2D>("chat_able");
            isTalkingTexture = ScreenManager.Game.Content.Load<Texture2D>("chat_talking");
            voiceMutedTexture = ScreenManager.Game.Content.Load<Texture2D>("chat_mute");

            // Each menu loads its own content here, after the shared textures above.
            starfield.LoadContent();
            gunMenu.LoadContent();
            turretMenu.LoadContent();
            shipMenu.LoadContent();
            abilityMenu1.LoadContent();
            abilityMenu2.LoadContent();
            orbMenu.LoadContent();

            // Update our level data
            if (networkSession != null && networkSession.IsHost)
            {
                // Only the host writes session properties, so gamers in the session can read which
                // level and which network state the session is in.
                networkSession.SessionProperties[(int)SessionProperty.CurrentLevel] = ScreenManager.LocalGameData.CurrentLevel;
                networkSession.SessionProperties[(int)SessionProperty.CurrentNetworkState] = (int)CurrentNetworkState.LevelTransition;
            }
        }

        /// <summary>
        /// Runs the network handshake before the base update: leave-to-lobby check, the host's
        /// ready check, packet reading, then score requests.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            // Moves the starfield offset by (50, 50) per frame, so after 10 frames it sits at
            // (500, 500).
            starPos += new Vector2(50f, 50f);
            totalTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (networkSession != null)
            {
                // When the session is back in the Creating state, the host resets the session
                // level to 0, a save is requested, local data is reset and the lobby screen is
                // loaded.
                if (networkSession.SessionState == NetworkSessionState.Creating)
                {
                    if (networkSession.IsHost)
                    {
                        networkSession.SessionProperties[(int)SessionProperty.CurrentLevel] = 0;
                    }
                    ScreenManager.GameSaveRequested = true;
                    ScreenManager.ResetData();

                    LoadingScreen.Load(ScreenManager, true, null, false,
                                   new BackgroundScreen(),
                                   new LobbyScreen(networkSession));
                }
               
                //start the next level once all gamers are ready
                if (networkSession.IsHost)
                {
                    // Starts true and turns false on the first gamer, local or remote, whose Id is
                    // not in gamersReady, so the host must mark itself ready as well.
                    bool beginNextLevel = true;
                    foreach (NetworkGamer remoteGamer in networkSession.AllGamers)
                    {
                        // gamersReady may hold the same Id twice; Contains only checks presence,
                        // so duplicates do not change the result.
                        if (!gamersReady.Contains(remoteGamer.Id))
                        {
                            beginNextLevel = false;
                            break;
                        }
                    }
                    // While this holds, BeginNextLevel runs from this update.
                    if (beginNextLevel)
                    {
                        BeginNextLevel();
                    }
                }
               
                //receive incoming packets
                while (networkSession.LocalGamers[0].IsDataAvailable)
                {
                    // Loops while the first local gamer has data waiting; each packet starts with
                    // one byte naming its type, and the sender is returned through the out
                    // parameter.
                    NetworkGamer sender;
                    networkSession.LocalGamers[0].ReceiveData(packetReader, out sender);
                   

                    PacketType packetType = (PacketType)packetReader.ReadByte();

                    // A score request is answered by writing this gamer's current score and
                    // sending it reliably back to the one who asked.
                    if (packetType == PacketType.ScoreRequestPacket)
                    {
                        ScreenManager.LocalGameData.MultiplayerScores.WriteCurrentScorePacket(packetWriter, networkSession.LocalGamers[0].Id);
                        networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable, sender);
                    }
                    else if (packetType == PacketType.ReadyPacket)
                    {
                        // Only the host is sent ready packets by clients, so in practice the host
                        // fills this list; a client's own list is not filled by these sends.
                        gamersReady.Add(sender.Id);
                    }
                    else if (packetType == PacketType.CurrentScorePacket)
                    {
                        //recieve his score packet
                        ScreenManager.LocalGameData.MultiplayerScores.ReadCurrentScorePacket(packetReader);
                        // The score data is read into the shared scores object before the sender
                        // is recorded, so drawing shows the updated awards.
                        gamerScoresRecieved.Add(sender.Id);
                    }
                    else if (packetType == PacketType.StartPacket)
                    {
                        // A start packet from the host loads gameplay on this machine with the
                        // same session.
                        GameplayScreen gameplayScreen = new GameplayScreen(networkSession, false);
                        LoadingScreen.Load(ScreenManager, true, null, false,
                                            gameplayScreen);
                    }                  
                }

                //request scores from the gamers that haven't sent theirs yet
                allGamerScoresRecieved = true;
                // Every update sends a fresh reliable request to each remote gamer still missing
                // from gamerScoresRecieved, so requests repeat until that gamer's score packet
                // arrives.
                foreach (NetworkGamer gamer in networkSession.RemoteGamers)
                {
                    if (!gamerScoresRecieved.Contains(gamer.Id))
                    {
                        // The type byte is the whole request; the writer is filled again for each
                        // recipient.
                        packetWriter.Write((byte)PacketType.ScoreRequestPacket);
                        networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable, gamer);
                        allGamerScoresRecieved = false;
                    }
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }

        /// <summary>
        /// Draws the starfield, then the base tab menu, then the button hints and, on the status
        /// tab, the gamer list.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Drawn first so everything after it lands on top.
            starfield.Draw(starPos);
            base.Draw(gameTime);

            // The B hint reads "Leave Session" in any network session; in single player it depends
            // on whether the current level is below 3.
            if (networkSession == null)
            {
                if (ScreenManager.LocalGameData.CurrentLevel < 3f)
                    exitString = "Next Level";
                else
                    exitString = "Game Ending";
            }
            else
                exitString = "Leave Session";

            SpriteBatch batch = ScreenManager.SpriteBatch;
            batch.Begin();
            // Labels and pictures for the hints are built anew each frame, inside this Begin and
            // End pair.
            TabMenuLabel bLabel = new TabMenuLabel(Color.SkyBlue, exitString, 0, this);
            bLabel.Position = new Vector2(900, 624);
            bLabel.Draw(gameTime);
            TabMenuPicture bPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
            // The button icon sits 5 pixels right of the label's measured width and 16 pixels
            // higher, half of its 32-pixel size.
            bPicture.Position = bLabel.Position + new Vector2(bLabel.GetWidth(this) + 5, -16);
            bPicture.Texture = AbaddonContent.B;
            bPicture.Draw(gameTime);
            
            // The gamer list and the A hint appear only while the status tab is selected, since
            // only that entry acts on selection.
            if (tabMenuEntries[selectedTabEntry] == statusEntry)
            {
                //------------------------------------------------------------------------
                //MULTIPLAYER
                //------------------------------------------------------------------------
                Vector2 position = networkGamerPos;
                string selectString;
                if (networkSession != null)
                {
                    // One row per gamer in AllGamers, starting at networkGamerPos and stepping
                    // down by the small font's line spacing.
                    foreach (NetworkGamer gamer in networkSession.AllGamers)
                    {
                        DrawGamer(gamer, position);
                        position.Y += ScreenManager.SmallFont.LineSpacing;
                    }
                    //if more than X levels completed, game over
                    if (ScreenManager.LocalGameData.CurrentLevel < 3f)
                    {
                        // Matches OnSelectEntry: after forceStartTime only the host's press starts
                        // at once, so only the host sees "Force Start".
                        if (networkSession.IsHost && totalTime > forceStartTime)
                            selectString = "Force Start";
                        else
                            selectString = "Ready";
                    }
                    else
                        selectString = "Game Ending";
                }
                else //SINGLEPLAYER
                {
                    // In single player the A hint matches what OnSelectEntry does: the next level
                    // below level 3, the ending from level 3 on.
                    if (ScreenManager.LocalGameData.CurrentLevel < 3f)
                        selectString = "Next Level";
                    else
                        selectString = "Game Ending";
                }
                //------------------------------------------------------------------------

                TabMenuLabel aLabel = new TabMenuLabel(Color.SkyBlue, selectString, 0, this);
                // The A hint sits to the left of the B hint at the same height, and its icon is
                // placed the same way.
                aLabel.Position = new Vector2(700, 624);
                aLabel.Draw(gameTime);
                TabMenuPicture aPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
                aPicture.Position = aLabel.Position + new Vector2(aLabel.GetWidth(this) + 5, -16);
                aPicture.Texture = AbaddonContent.A;
                aPicture.Draw(gameTime);
            }
            batch.End();
        }

        /// <summary>
        /// Cancel follows the B hint drawn above: below level 3 single player loads the next level,
        /// and a network session is always left.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The same level limit as OnSelectEntry, so from level 3 on single player goes to the
            // main menu with a save requested.
            if (ScreenManager.LocalGameData.CurrentLevel < 3f)
            {
                if (networkSession == null)
                {
                    GameplayScreen gameplayScreen = new GameplayScreen(null, false);
                    LoadingFinishedScreen gameplayLoadingFinishedScreen = new LoadingFinishedScreen("Press any button to continue", true);
                    gameplayLoadingFinishedScreen.Accepted += gameplayScreen.BeginGamePlay;
                    LoadingScreen.Load(ScreenManager, true, playerIndex, false, gameplayScreen, gameplayLoadingFinishedScreen);
                }
                else
                {
                    // Leaving a network session is handled by NetworkSessionComponent, whatever
                    // the level.
                    NetworkSessionComponent.LeaveSession(ScreenManager, playerIndex);
                }
            }
            else
            {
                //goto main menu
                if (networkSession == null)
                {
                    // Setting the save flag before loading asks for the game to be saved on the
                    // way to the main menu.
                    ScreenManager.GameSaveRequested = true;
                    LoadingScreen.Load(ScreenManager, false, null, false,
                                   new BackgroundScreen(),
                                   new MainMenuScreen());
                }
                else
                {
                    NetworkSessionComponent.LeaveSession(ScreenManager, playerIndex);
                }
            }
        }

        //OnSelect method used to continue to the next level or end the game
        protected void OnSelectEntry(object sender, PlayerIndexEventArgs e)
        {
            // Below level 3, single player loads gameplay behind a press-any-button screen whose
            // Accepted event starts play.
            if (ScreenManager.LocalGameData.CurrentLevel < 3)
            {
                if (networkSession == null)
                {
                    GameplayScreen gameplayScreen = new GameplayScreen(null, false);
                    LoadingFinishedScreen gameplayLoadingFinishedScreen = new LoadingFinishedScreen("Press any button to continue", true);
                    gameplayLoadingFinishedScreen.Accepted += gameplayScreen.BeginGamePlay;
                    LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, false, gameplayScreen, gameplayLoadingFinishedScreen);
                }
                else
                {
                    if (networkSession.IsHost)
                    {
                        // Before forceStartTime the host only marks itself ready and Update waits
                        // for everyone; from then on the host starts immediately.
                        if (totalTime < forceStartTime)
                        {
                            gamersReady.Add(networkSession.Host.Id);
                        }
                        else
                        {
                            BeginNextLevel();
                        }
                    }
                    else
                    {
                        // A client only tells the host it is ready; it waits for the host's start
                        // packet, handled in Update.
                        packetWriter.Write((byte)PacketType.ReadyPacket);
                        networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable, networkSession.Host);
                    }
                }
            }
            else
            {
                // From level 3 on, the host ends the session's game; everyone else, including
                // single player, gets the main menu screens added and this screen closed.
                if (networkSession != null && networkSession.IsHost)
                {
                    networkSession.EndGame();
                }
                else
                {
                    ScreenManager.AddScreen(new BackgroundScreen(), null);
                    ScreenManager.AddScreen(new MainMenuScreen(), null);
                    ExitScreen();
                }
            }
        }

        /// <summary>
        /// Only the starfield is released here.
        /// </summary>
        public override void UnloadContent()
        {
            starfield.UnloadContent();
        }

        // Responds to user input, cancelling the screen.
        public override void HandleInput(InputState input)
        {
            // The base handles tab and menu navigation first; cancel is then checked for the
            // controlling player.
            base.HandleInput(input);

            PlayerIndex playerIndex;
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Requires a non-null session: each remote gamer gets its own reliable start packet, then
        /// the host loads gameplay itself.
        /// </summary>
        public void BeginNextLevel()
        {
            // The type byte is written again before every send, one packet per remote gamer.
            foreach (NetworkGamer gamer in networkSession.RemoteGamers)
            {
                packetWriter.Write((byte)PacketType.StartPacket);
                networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable, gamer);
            }
            GameplayScreen gameplayScreen = new GameplayScreen(networkSession, false);
            LoadingScreen.Load(ScreenManager, true, null, false,
                                gameplayScreen);
        }

        /// <summary>
        /// Add all the strings and images for the status menu
        /// </summary>
        /// <param name="level"></param>
        public void SetupStatusScreen(int level)
        {
            //the commander guy:
            {
                // The commander portrait uses commanderTexture, so LoadContent must load that
                // texture before this runs.
                TabMenuPicture faceP = new TabMenuPicture(new Vector2(96, 107), 0, this);
                faceP.Position = ScreenManager.centerOfScreen - new Vector2(380f, 235f);
                faceP.Texture = commanderTexture;
                guiItems.Add(faceP);
            }
            
            // The heading is added for every level; only level 1 and 2 add paragraphs below it.
            TabMenuLabel statusLabel = new TabMenuLabel(Color.Blue, "Commander's Briefing:", 0, this);
            statusLabel.Position = new Vector2(500, 213);
            guiItems.Add(statusLabel);
            // Each paragraph's Y offset is the sum of the heights above it plus a gap: 20 after
            // the first, 40 more after the second.
            if (level == 1)
            {                
                statusLabel = new TabMenuLabel(Color.Blue, "Congratulations on successfully defending Abaddon.  However, this was only our first of many Enemy systems we must get through before we can make it back home.", 0, this);
                statusLabel.Position = levelInfoStartPos;
                statusLabel.LineWidth = 775;
                guiItems.Add(statusLabel);

                // If the first paragraph is 60 high, the second starts at Y 260 + 80 = 340; a
                // 40-high second paragraph then puts the third at 260 + 80 + 80 = 420.
                float nextLabelPosY = statusLabel.GetHeight(this) + 20;
                statusLabel = new TabMenuLabel(Color.Blue, "We are currently warping to the next system.  You can use this time to manage your ships, upgrades, and abilities. ", 0, this);
                statusLabel.Position = levelInfoStartPos + new Vector2(0, nextLabelPosY);
                statusLabel.LineWidth = 775;
                guiItems.Add(statusLabel);

                // The gray hint is drawn without an outline, unlike the blue paragraphs.
                nextLabelPosY += statusLabel.GetHeight(this) + 40;
                statusLabel = new TabMenuLabel(Color.Gray, "Move the left analog stick up and down to change menus.  Use the right analog stick to navigate your current menu.", 0, this);
                statusLabel.Position = levelInfoStartPos + new Vector2(0, nextLabelPosY);
                statusLabel.LineWidth = 775;
                statusLabel.OutLine = false;
                guiItems.Add(statusLabel);

            }
            else if (level == 2)
            {              
                statusLabel = new TabMenuLabel(Color.Blue, "Pilot, the Enemy's attacks are getting stronger each time.  I'm afraid the Enemy might realize that this is the last base ship in the fleet.  If this is the case, then they are already amassing a strike force.", 0, this);
                statusLabel.Position = levelInfoStartPos;
                statusLabel.LineWidth = 775;
                guiItems.Add(statusLabel);

                float nextLabelPosY = statusLabel.GetHeight(this) + 20;
                statusLabel = new TabMenuLabel(Color.Blue, "Keep an eye out for enemy supply ships.  If we can take out these ships, it will hinder the abilities to counter attack.", 0, this);
                statusLabel.Position = levelInfoStartPos + new Vector2(0, nextLabelPosY);
                statusLabel.LineWidth = 775;
                guiItems.Add(statusLabel);

                nextLabelPosY += statusLabel.GetHeight(this) + 40;
                statusLabel = new TabMenuLabel(Color.Gray, "There are usually enemy supply lines in each system.  If they aren't attacking Abaddon, then they are probably cargo ships that contain large amounts of green matter.", 0, this);
                statusLabel.Position = levelInfoStartPos + new Vector2(0, nextLabelPosY);
                statusLabel.LineWidth = 775;
                guiItems.Add(statusLabel);

            }   //end the level checks
        }

        /// <summary>
        /// Draws one row: tag, ready icon, voice icon, then any score awards, left to right from
        /// the given position.
        /// </summary>
        private void DrawGamer(NetworkGamer gamer, Vector2 position)
        {
            //draw all the gamers in the session, show scores, ready, host status, also draw voice statuses

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SmallFont;
            Vector2 iconOffset = new Vector2(34, 0);
            // The local gamer's tag is yellow and others are white; the host's tag also gets
            // Resources.HostSuffix.
            Color tagColor = gamer.IsLocal ? Color.Yellow : Color.White;

            string tag = gamer.Gamertag;
            if (gamer.IsHost)
                tag += Resources.HostSuffix;

            spriteBatch.DrawString(font, tag, position, tagColor);
            // The next column starts 2 pixels past the tag's measured width.
            position.X += font.MeasureString(tag).X + 2;
            
            //show if he is ready to continue
            if (gamersReady.Contains(gamer.Id))
            {
                spriteBatch.Draw(isReadyTexture, position, FadeAlphaDuringTransition(Color.Lime));
            }
            // The offset is added even when no ready icon is drawn, so the voice column keeps its
            // place.
            position += iconOffset;

            #region voice
            // Only one voice icon shows, chosen in order: muted, talking, then has voice.
            if (gamer.IsMutedByLocalUser)
            {
                spriteBatch.Draw(voiceMutedTexture, position, FadeAlphaDuringTransition(Color.Red));
            }
            else if (gamer.IsTalking)
            {
                spriteBatch.Draw(isTalkingTexture, position, FadeAlphaDuringTransition(Color.Yellow));
            }
            else if (gamer.HasVoice)
            {
                spriteBatch.Draw(hasVoiceTexture, position, FadeAlphaDuringTransition(Color.White));
            }
            position += iconOffset;
            #endregion

            #region player scores
            // Each award the gamer holds is drawn in its own colour, and the X position moves by
            // the text's width, trailing spaces included.
            MultiplayerScores multiplayerScores = ScreenManager.LocalGameData.MultiplayerScores;
            int scoresShown = 0;

            // The false argument is passed the same way to all four award checks.
            if (multiplayerScores.IsMVP(gamer.Id, false))
            {
                scoresShown++;
                tag = "MVP  ";
                spriteBatch.DrawString(font, tag, position, Color.Gold);
                position.X += font.MeasureString(tag).X;
            }
            if (multiplayerScores.MostDamagedCaused(gamer.Id, false))
            {
                scoresShown++;
                tag = "Most Damage  ";
                spriteBatch.DrawString(font, tag, position, Color.Silver);
                position.X += font.MeasureString(tag).X;
            }
            if (multiplayerScores.MostKills(gamer.Id, false))
            {
                scoresShown++;
                tag = "Most Kills  ";
                spriteBatch.DrawString(font, tag, position, Color.Chocolate);
                position.X += font.MeasureString(tag).X;
            }
            if (multiplayerScores.MostDeaths(gamer.Id, false))
            {
                scoresShown++;
                tag = "Most Deaths  ";
                spriteBatch.DrawString(font, tag, position, Color.Red);
                position.X += font.MeasureString(tag).X;
            }
            #endregion
        }
        /// <summary>
        /// Keeps the colour's RGB and uses the screen's TransitionAlpha as alpha, so the icons fade
        /// in with the screen.
        /// </summary>
        private Color FadeAlphaDuringTransition(Color color)
        {
            return new Color(color.R, color.G, color.B, TransitionAlpha);
        }
    }
}
