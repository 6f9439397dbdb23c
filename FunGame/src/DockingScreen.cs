/*
 * Builds and runs the tabbed menu shown while the player is docked at the base ship, Abaddon. The
 * constructor creates one repair or buy menu per tab and picks which tab labels to show from the
 * game mode and tutorial progress. LoadContent, which needs ScreenManager and so runs after
 * construction, loads textures, swaps in a new orb menu, adds the briefing text and undock prompt,
 * and loads each menu. Each frame, Update fires level triggers, queues a one-time mode
 * conversation and forces an exit when docking is not allowed. Outside multiplayer it also keeps
 * the game camera and particle view moving behind the menu. HandleInput leaves on B or a trigger
 * flag and opens the pause menu, and Draw paints the base's armor gauge over the menus.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// The docking screen comes up while the player is docked at Abaddon,
    /// giving the player options to repair, buy upgrades or undock.
    /// </summary>
    class DockingScreen : TabMenuScreen
    {
        /// <summary>
        /// Each tab's menu is constructed with its tab index, and every menu is placed at the same
        /// offset from screen centre.
        /// </summary>
        AbaddonRepairMenu abaddonMenu;
        ShipBuyListMenu shipMenu;
        GunBuyListMenu gunMenu;
        TurretBuyListMenu turretMenu;
        Ability1BuyListMenu abilityMenu1;
        Ability2BuyListMenu abilityMenu2;
        OrbInventoryMenu orbMenu;

        // face behind commanders shoulder
        Texture2D commanderTexture;


        // display abaddon armor/shield
        Texture2D abaddonArmorHudDisplay, abaddonArmorBar;
        Texture2D abaddonArmorHudDisplayRed;

        Texture2D transport1, transport2;

        /// <summary>
        /// Null in local play. It decides whether the screen is a popup and which player's input
        /// HandleInput reads.
        /// </summary>
        NetworkSession networkSession;

        Scene gameScene;

        TabMenuLabel unDockLabel;
        TabMenuPicture unDockPicture;

        /// <summary>
        /// Set once the mode conversation has been queued or the player has left with B, so Update
        /// queues that conversation at most once per screen.
        /// </summary>
        bool convoDisplayed = false;

        /// <summary>
        /// Top-left corner of the first briefing paragraph. Later paragraphs are shifted down from
        /// here by the measured height of the one above.
        /// </summary>
        Vector2 levelInfoStartPos = new Vector2(260, 260);

        /// <summary>
        /// Offset added to every menu's tab index. At 1 it leaves index 0 for the OBJECTIVES tab
        /// and the briefing labels; Story mode drops that tab and sets it to 0.
        /// </summary>
        int baseIndex = 1;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DockingScreen(Scene gameScene)
            : base()
        {
            
            
            this.gameScene = gameScene;

            this.networkSession = this.gameScene.NetworkSession;

            // With no session, or a session holding just this gamer, sounds and vibration are
            // stopped and the screen is full-screen rather than a popup. Update re-checks the
            // gamer count every frame and may flip IsPopup later.
            if(this.networkSession == null || (networkSession != null && networkSession.AllGamers.Count == 1))
            {
                this.gameScene.AudioManager.StopAllSounds();
                this.gameScene.VibrateManager.ShutOffAllVibration();
                IsPopup = false;
            }
            else
            {

                IsPopup = true;
            }
            this.AllowsMultipleActive = true;

           

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Story mode never adds the OBJECTIVES tab, so the menus start at index 0 instead of
            // 1.
            if (this.gameScene.LocalGameData.GameMode == GameMode.Story)
            {
                baseIndex = 0;

            }

            // Tab indices come out as Abaddon 1, ships 2, guns 3, turrets 4, LB 5, RB 6, orbs 7
            // outside Story mode, and 0 to 6 in Story mode.
            abaddonMenu = new AbaddonRepairMenu(baseIndex, this, gameScene);
            abaddonMenu.Position = ScreenManager.centerOfScreen - new Vector2(380, 200);
            guiItems.Add(abaddonMenu);

            shipMenu = new ShipBuyListMenu( 1 + baseIndex, this);
            shipMenu.Position = ScreenManager.centerOfScreen - new Vector2(380, 200);
            guiItems.Add(shipMenu);

            gunMenu = new GunBuyListMenu(2 + baseIndex, this);
            gunMenu.Position = ScreenManager.centerOfScreen - new Vector2(380, 200);
            guiItems.Add(gunMenu);

            turretMenu = new TurretBuyListMenu(3 +baseIndex, this);
            turretMenu.Position = ScreenManager.centerOfScreen - new Vector2(380, 200);
            guiItems.Add(turretMenu);

            abilityMenu1 = new Ability1BuyListMenu(4 + baseIndex, this);
            abilityMenu1.Position = ScreenManager.centerOfScreen - new Vector2(380, 200);
            guiItems.Add(abilityMenu1);

            abilityMenu2 = new Ability2BuyListMenu(5 + baseIndex, this);
            abilityMenu2.Position = ScreenManager.centerOfScreen - new Vector2(380, 200);
            guiItems.Add(abilityMenu2);

            // Built from the game scene's player data. LoadContent replaces this menu with one
            // built from ScreenManager's data.
            orbMenu = new OrbInventoryMenu(true, 6 + baseIndex, this, gameScene.LocalPlayerData);
            orbMenu.Position = ScreenManager.centerOfScreen - new Vector2(380, 200);
            guiItems.Add(orbMenu);

            // Create the tab menu labels
            MenuEntry dockTabMission = new MenuEntry("OBJECTIVES");
            MenuEntry dockTabShields = new MenuEntry("ABADDON");
            MenuEntry dockTabShips = new MenuEntry("SHIPS");
            MenuEntry dockTabWeapons = new MenuEntry("FIXED GUNS");
            MenuEntry dockTabTurrets = new MenuEntry("TURRETS");
            MenuEntry dockTabAbility1 = new MenuEntry("LB ABILITY");
            MenuEntry dockTabAbility2 = new MenuEntry("RB ABILITY");
            MenuEntry dockTabOrbs = new MenuEntry("POWER ORBS");

            // Every tab label is drawn without a border and black when unselected, and uses the
            // small special font rather than the large one.
            dockTabMission.NoBorder = true;
            dockTabShields.NoBorder = true;
            dockTabShips.NoBorder = true;
            dockTabWeapons.NoBorder = true;
            dockTabTurrets.NoBorder = true;
            dockTabAbility1.NoBorder = true;
            dockTabAbility2.NoBorder = true;
            dockTabOrbs.NoBorder = true;

            dockTabMission.unSelectedColor = new Color(0, 0, 0);
            dockTabShields.unSelectedColor = new Color(0, 0, 0);

            dockTabShips.unSelectedColor = new Color(0, 0, 0);
            dockTabWeapons.unSelectedColor = new Color(0, 0, 0);
            dockTabTurrets.unSelectedColor = new Color(0, 0, 0);
            dockTabAbility1.unSelectedColor = new Color(0, 0, 0);
            dockTabAbility2.unSelectedColor = new Color(0, 0, 0);
            dockTabOrbs.unSelectedColor = new Color(0, 0, 0);

            dockTabShields.UseLargeFont = false;
            dockTabMission.UseLargeFont = false;
           
            dockTabShips.UseLargeFont = false;
            dockTabWeapons.UseLargeFont = false;
            dockTabTurrets.UseLargeFont = false;
            dockTabAbility1.UseLargeFont = false;
            dockTabAbility2.UseLargeFont = false;
            dockTabOrbs.UseLargeFont = false;

            dockTabOrbs.SpecialFont = true;
            dockTabShields.SpecialFont = true;
            dockTabMission.SpecialFont = true;
            
            dockTabShips.SpecialFont = true;
            dockTabWeapons.SpecialFont = true;
            dockTabTurrets.SpecialFont = true;
            dockTabAbility1.SpecialFont = true;
            dockTabAbility2.SpecialFont = true;
            dockTabOrbs.SpecialFont = true;

            // Outside Story mode the OBJECTIVES tab comes first, matching the index-0 labels made
            // in SetupStatusScreen.
            if (this.gameScene.LocalGameData.GameMode != GameMode.Story)
            {
                tabMenuEntries.Add(dockTabMission);
            }

            // Tutorial mode shows no buying tabs until the Abaddon repair step of the tutorial is
            // done; every other mode always shows them.
            if (this.gameScene.LocalGameData.GameMode != GameMode.Tutorial || this.gameScene.LocalGameData.FirstTutorialAbaddonRepair == true)
            {
                tabMenuEntries.Add(dockTabShields);
                tabMenuEntries.Add(dockTabShips);
                tabMenuEntries.Add(dockTabWeapons);
                tabMenuEntries.Add(dockTabTurrets);
                // Trace of the condition: before FirstUndock fires the ability and orb tabs show;
                // after FirstUndock but before SecondUndock they are hidden; once both have fired
                // they show again.
                if (!this.gameScene.TriggerSystem.TriggerExecuted("FirstUndock") || this.gameScene.TriggerSystem.TriggerExecuted("SecondUndock"))
                {
                    tabMenuEntries.Add(dockTabAbility1);
                    tabMenuEntries.Add(dockTabAbility2);
                    tabMenuEntries.Add(dockTabOrbs);
                }
            }


        }

        public override void LoadContent()
        {

            // The base class's content must be ready before the screen Content manager is used
            // below.
            base.LoadContent();

            // This orb menu is built from ScreenManager's player data, with the same tab index as
            // the one from the constructor, and takes that one's place in guiItems.
            guiItems.Remove(orbMenu);
            orbMenu = new OrbInventoryMenu(true, 6 + baseIndex, this, ScreenManager.LocalPlayerData);
            orbMenu.Position = ScreenManager.centerOfScreen - new Vector2(380, 200);
            guiItems.Add(orbMenu);

            // Must load before SetupStatusScreen, which assigns this texture to the commander
            // picture at the moment that picture is created.
            commanderTexture = ScreenManager.Game.Content.Load<Texture2D>("Images/FaceCommander");
            transport1 = Content.Load<Texture2D>("Images/EnemyTransport2");
            transport2 = Content.Load<Texture2D>("Images/EnemyTransport3");

            // Adds the briefing picture and labels to guiItems, so they exist before the first
            // Draw.
            SetupStatusScreen();

            // The menus are created in the constructor but only get their content here.
            gunMenu.LoadContent();
            turretMenu.LoadContent();
            shipMenu.LoadContent();
            abilityMenu1.LoadContent();
            abilityMenu2.LoadContent();
            orbMenu.LoadContent();
            abaddonMenu.LoadContent();

            abaddonArmorHudDisplay = Content.Load<Texture2D>("Images/AbaddonFrame");
            abaddonArmorBar = Content.Load<Texture2D>("Images/bar_abaddon");
            abaddonArmorHudDisplayRed = Content.Load<Texture2D>("Images/AbaddonFrameRed");

            // Story mode has no OBJECTIVES tab, so the screen opens straight on the Abaddon repair
            // menu.
            if (this.ScreenManager.LocalGameData.GameMode == GameMode.Story)
            {
                currentBuyListMenu = this.abaddonMenu;
            }

            // The undock prompt sits at a fixed spot with tab index 0. The button icon goes 5
            // pixels right of the label's measured width and 16 pixels higher, centring the
            // 32-pixel icon on the label's y position.
            this.unDockLabel = new TabMenuLabel(Color.Black, exitString, 0, this);
            this.unDockLabel.Position = new Vector2(900, 624);
            this.unDockPicture = new TabMenuPicture(new Vector2(32, 32), 0, this);
            this.unDockPicture.Position = this.unDockLabel.Position + new Vector2(this.unDockLabel.GetWidth(this) + 5, -16);
            this.unDockPicture.Texture = AbaddonContent.B;

        }

        /// <summary>
        /// Responds to user input.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // The base class handles tab and menu navigation before the exit and pause checks
            // below.
            base.HandleInput(input);

            PlayerIndex playerIndex;

            // Leaving is only possible while the screen is fully active, not while it is
            // transitioning or covered.
            if (ScreenState == ScreenState.Active)
            {


                // We pass in our ControllingPlayer, which may either be null (to
                // accept input from any player) or a specific index. If we pass a null
                // controlling player, the InputState helper returns to us which player
                // actually provided the input. We pass that through to OnSelectEntry and
                // OnCancel, so they can tell which player triggered the input event.
                if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) ||
                    ScreenManager.TriggerSystem.LeaveDockingScreen)
                {
                    // The trigger flag is cleared so the forced exit happens once. Setting
                    // convoDisplayed stops Update from queuing the mode conversation once the
                    // player has left.
                    ScreenManager.TriggerSystem.LeaveDockingScreen = false;
                    convoDisplayed = true;
                    OnCancel(playerIndex);
                    System.GC.Collect();
                }

            }

            // Local play reads the controlling player's pad. A network session reads the first
            // local gamer's pad. Either index is cast to int to pick that player's keyboard and
            // gamepad state.
            PlayerIndex index = networkSession == null ? ControllingPlayer.Value : networkSession.LocalGamers[0].SignedInGamer.PlayerIndex;
            KeyboardState keyboard = input.CurrentKeyboardStates[(int)index];
            GamePadState gamepad = input.CurrentGamePadStates[(int)index];
            // A pad counts as disconnected only if it was connected before and is not now. That
            // pauses local play only; in a session, only an explicit pause press opens the pause
            // menu.
            bool gamePadDisconnected = !gamepad.IsConnected && input.GamePadWasConnected[(int)index];
            if (input.IsPauseGame(index) || (gamePadDisconnected && networkSession == null))
            {
                // Game noise is shut off only when there is no network session.
                if (networkSession == null)
                    ScreenManager.ShutOffNoise();
                ScreenManager.AddScreen(new PauseMenuScreen(networkSession, gameScene.Player), index);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {

            // Captured before IsPopup is set below, so noise is shut off only on the frame the
            // screen turns into a popup, not every frame.
            bool wasPopup = IsPopup;            

            // check for end of training mission
            ScreenManager.TriggerSystem.AttemptTrigger("Level1_CameraArrive_2", gameScene, "", "");
            ScreenManager.TriggerSystem.AttemptTrigger("Level3_CameraArrive_2", gameScene, "", "");

            // Checks for flags to set off level conversations
            if (this.ScreenState == ScreenState.Active &&
                !ScreenManager.LocalGameData.GameModeConvo
                && !convoDisplayed && !otherScreenHasFocus &&
                ScreenManager.LocalPlayerData.BattleModeConversations)
            {
                if (this.ScreenManager.LocalGameData.GameMode == GameMode.Survival)
                {
                    Conversation conversation = Content.Load<Conversation>("Conversations/Survival");
                    ScreenManager.AddScreen(new ConversationScreen(conversation), null);
                }

                if (this.ScreenManager.LocalGameData.GameMode == GameMode.Assault)
                {
                    Conversation conversation = Content.Load<Conversation>("Conversations/Assault");
                    ScreenManager.AddScreen(new ConversationScreen(conversation), null);
                }

                if (this.ScreenManager.LocalGameData.GameMode == GameMode.Intercept)
                {
                    Conversation conversation = Content.Load<Conversation>("Conversations/Intercept");
                    ScreenManager.AddScreen(new ConversationScreen(conversation), null);
                }

                if (this.ScreenManager.LocalGameData.GameMode == GameMode.Practice)
                {
                    Conversation conversation = Content.Load<Conversation>("Conversations/Practice");
                    ScreenManager.AddScreen(new ConversationScreen(conversation), null);
                }

                ScreenManager.LocalGameData.GameModeConvo = true;
                convoDisplayed = true;
            }

            // When the spawner disallows docking, the screen leaves on every frame this holds,
            // passing PlayerIndex.Three as the cancelling player.
            if (!gameScene.Spawner.VersusDockingAllowed)
            {
                ScreenManager.TriggerSystem.LeaveDockingScreen = false;
                OnCancel(PlayerIndex.Three);
                System.GC.Collect();
            }

            // With more than one gamer in the session the screen becomes a popup and the camera
            // work below is skipped.
            if (networkSession != null && networkSession.AllGamers.Count > 1)
            {
                if (!wasPopup)
                    ScreenManager.ShutOffNoise();
                IsPopup = true;
            }
            else
            {
                // Outside multiplayer the game camera keeps running under the menu. It is steered
                // to the base ship, with zoom 0.005, only while the player has control.
                if (Scene.camera != null)
                {
                    if (Scene.camera.PlayerHasControl)
                    {
                        Scene.camera.SetTargetPosition(gameScene.PlayerBase.Ship.K.position, 1000.0f);
                        Scene.camera.SetTargetZoom(0.005f);
                    }
                    Scene.camera.Update(gameTime);
                    // The orthographic size is the scaled screen size divided by zoom. For
                    // example, a centre X of 640, scale 1 and zoom 0.005 give 1280 / 0.005 =
                    // 256000 world units across, with a depth range of ±100000.
                    Matrix projection = Matrix.CreateOrthographic(ScreenManager.centerOfScreen.X * ScreenManager.scaleTo720p.X * 2 / Scene.camera.zoom,
                       ScreenManager.centerOfScreen.Y * ScreenManager.scaleTo720p.Y * 2 / Scene.camera.zoom, -100000, 100000);
                    // Moves the world so the camera position sits at the origin, then looks along
                    // +Z from z = -1 with Down as the up vector. The particle system gets the same
                    // view and projection so particles line up with the camera.
                    Matrix view = Matrix.CreateTranslation(-Scene.camera.K.position.X, -Scene.camera.K.position.Y, 0) *
                        Matrix.CreateLookAt(new Vector3(0, 0, -1), new Vector3(0, 0, 0), Vector3.Down);
                    gameScene.ParticleSystemList.UpdateView(view, projection);
                }
                IsPopup = false;
            }
            // The base update runs last, after IsPopup has its value for this frame.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }

        /// <summary>
        /// Leaves the docking screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Only defers to the base class; callers use it both for the B press and for forced
            // exits.
            base.OnCancel(playerIndex);

        }

        public override void Draw(GameTime gameTime)
        {
            // The base class draws the menus first, so the armor gauge drawn afterwards sits on
            // top of them.
            base.Draw(gameTime);

            // Set on every draw while this screen is shown.
            gameScene.FirstDock = true;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();



            // health goes here
            if (gameScene.PlayerBase != null && !gameScene.PlayerBase.Destroyed)
            {
                // Only the left part of the bar texture is drawn, its width cut by the armor
                // fraction. For example, a 400-pixel bar at 50 of 200 armor draws a 100-pixel
                // slice. The origin at the top middle keeps the bar centred on the screen's X at y
                // 46, scaled to 0.75.
                spriteBatch.Draw(abaddonArmorBar, new Vector2(ScreenManager.centerOfScreen.X, 46),
                    new Rectangle(0, 0, (int)(abaddonArmorBar.Width * (this.gameScene.PlayerBase.Ship.Armor / this.gameScene.PlayerBase.Ship.Attributes.MaxArmor)), abaddonArmorBar.Height),
                    Color.Cyan, 0, new Vector2(abaddonArmorBar.Width / 2, 0),
                    0.75f, SpriteEffects.None, 1.0f);

                // Above a quarter of max armor the normal frame always shows. At or below it, the
                // normal frame shows on even whole seconds and the red frame on odd ones, so the
                // frame flashes. For example, with 200 max armor the flashing starts at 50.
                if (gameScene.PlayerBase.Ship.Armor > (gameScene.PlayerBase.Ship.MaxArmor * 0.25f) ||
                    (int)gameTime.TotalGameTime.TotalSeconds % 2 == 0)
                {
                    // The origin is the texture centre, so adding half the texture height places
                    // the frame's centre below y 37, horizontally centred on screen.
                    spriteBatch.Draw(abaddonArmorHudDisplay, ScreenManager.centerOfScreen.X * Vector2.UnitX + 37 * Vector2.UnitY +
                        (abaddonArmorHudDisplay.Height / 2) * Vector2.UnitY,
                        null, Color.White, 0, new Vector2(abaddonArmorHudDisplay.Width / 2, abaddonArmorHudDisplay.Height / 2), 0.75f, SpriteEffects.None, 1.0f);

                }
                else
                {
                    spriteBatch.Draw(abaddonArmorHudDisplayRed, ScreenManager.centerOfScreen.X * Vector2.UnitX + 37 * Vector2.UnitY +
                        (abaddonArmorHudDisplayRed.Height / 2) * Vector2.UnitY,
                        null, Color.White, 0, new Vector2(abaddonArmorHudDisplayRed.Width / 2, abaddonArmorHudDisplayRed.Height / 2), 0.75f, SpriteEffects.None, 1.0f);

                }
            }

            spriteBatch.End();

        }

        public void SetupStatusScreen()
        {
            // Show info atop the abaddon menu
            if (this.ScreenManager.LocalGameData.GameMode != GameMode.Story)
            {

                int level = ScreenManager.LocalGameData.CurrentLevel;

                // The commander portrait sits 35 pixels above the menus' shared position, which is
                // offset (380, 200) from screen centre.
                TabMenuPicture commanderPicture = new TabMenuPicture(new Vector2(96, 107), 0, this);
                commanderPicture.Position = ScreenManager.centerOfScreen - new Vector2(380, 235);
                commanderPicture.Texture = commanderTexture;
                guiItems.Add(commanderPicture);

                TabMenuLabel commanderLabel = new TabMenuLabel(Color.Blue, "Commander's Briefing:", 0, this);
                commanderLabel.Position = new Vector2(500, 213);
                guiItems.Add(commanderLabel);


                // Survival gets two paragraphs. The second starts below the first at its measured
                // height plus a 30-pixel gap, and both wrap at 775 pixels.
                if (this.ScreenManager.LocalGameData.GameMode == GameMode.Survival)
                {

                    commanderLabel = new TabMenuLabel(Color.Black, "Pilot, in this scenario, Abaddon's engines have failed and can not be repaired.  Your mission hasn't changed, however.  Defend Abaddon so it can destroy as many of these creatures as possible during its last stand.  ", 0, this);
                    commanderLabel.Position = levelInfoStartPos;
                    commanderLabel.LineWidth = 775;
                    guiItems.Add(commanderLabel);

                    float edgePos = commanderLabel.GetHeight(this) + 30;

                    
                    commanderLabel = new TabMenuLabel(Color.Black, "The enemy is relentless and will only send larger and more powerful fleets as time goes on.  I suggest docking and upgrading your ship as soon you see any breaks in the action.  Also, don't forget to equip your power orbs!", 0, this);
                    commanderLabel.Position = levelInfoStartPos + new Vector2(0, edgePos);
                    commanderLabel.LineWidth = 775;
                    guiItems.Add(commanderLabel);


                }

                // Practice mode gets a single paragraph at the start position.
                if (this.ScreenManager.LocalGameData.GameMode == GameMode.Practice)
                {
                    commanderLabel = new TabMenuLabel(Color.Black, "Pilot, please use this scenario to hone your skills.  You have enough resources to do whatever you want.  Up/Down on the D-Pad cycles the enemy spawn type.  The Right D-Pad button will spawn the currently selected ship.", 0, this);
                    commanderLabel.Position = levelInfoStartPos;
                    commanderLabel.LineWidth = 775;
                    guiItems.Add(commanderLabel);
                }

                // Assault uses the same two-paragraph layout as Survival but with a 20-pixel gap.
                if (this.ScreenManager.LocalGameData.GameMode == GameMode.Assault)
                {
                    commanderLabel = new TabMenuLabel(Color.Black, "It is required that you be offensively skilled in the event that Abaddon is involved in an assault on enemy strongholds.  In this scenario, we are assigned to destroy an enemy base.  You have been given a decent sum of green matter.  It is your choice whether you upgrade Abaddon's turrets, your own ship, or both in order to complete this mission.  Just make sure Abaddon doesn't get destroyed!", 0, this);
                    commanderLabel.Position = levelInfoStartPos;
                    commanderLabel.LineWidth = 775;
                    guiItems.Add(commanderLabel);

                     float edgePos = commanderLabel.GetHeight(this) + 20;

                     commanderLabel = new TabMenuLabel(Color.Black, "Use your radar to locate the enemy base.  Their station has four seperate sections that protect the core.  Once the core of the station is vulnerable, it will initiate an emergency beacon, so you must finish it off quickly before reinforcements arrive.", 0, this);
                     commanderLabel.Position = levelInfoStartPos + new Vector2(0, edgePos);
                     commanderLabel.LineWidth = 775;
                     guiItems.Add(commanderLabel);

                }

                // Intercept gets one paragraph at the start position.
                if (this.ScreenManager.LocalGameData.GameMode == GameMode.Intercept)
                {
                    commanderLabel = new TabMenuLabel(Color.Black, "In this training mission, we have located a system with two enemy supply lines.  Our intel reports that one supply line consists of the APHID Class transport.  The other, more distant, supply line consists of the MANTIS Class transport.  The APHID is easier to destroy, but the MANTIS contains more valuable green matter, and will yield a better INTERCEPT RATING.  Transport formations are represented by GREEN ARROWS on your HUD. ", 0, this);
                    commanderLabel.Position = levelInfoStartPos;
                    commanderLabel.LineWidth = 775;
                    guiItems.Add(commanderLabel);

                    float edgePos = commanderLabel.GetHeight(this);


                }

                // The tutorial flags are checked in order, and the first one still false picks the
                // single message shown. When all are true, the closing message about free
                // purchases is used.
                if (this.ScreenManager.LocalGameData.GameMode == GameMode.Tutorial)
                {

                    if (this.ScreenManager.LocalGameData.FirstTutorialUndock == false)
                    {

                        commanderLabel = new TabMenuLabel(Color.Black, "Welcome to your first training mission, Clone 917.  As a newly initiated pilot clone, you must prove that you are capable of defending our base ship, Abaddon.  In order to become a true defender of Abaddon, you must earn promotions by perfecting your abilities in the following training scenarios: Survival, Assault, and Intercept.  But first, we must make sure you know the basics!  Please begin undocking procedure.", 0, this);
                        commanderLabel.Position = levelInfoStartPos;
                        commanderLabel.LineWidth = 775;
                        guiItems.Add(commanderLabel);

                       // A 40-pixel gap separates the welcome text from the gray prompt below it,
                       // which is drawn without an outline.
                       float edgePos = commanderLabel.GetHeight(this) + 40;

                        commanderLabel = new TabMenuLabel(Color.Gray, "Press B to undock from Abaddon.", 0, this);
                        commanderLabel.Position = levelInfoStartPos + new Vector2(0, edgePos);
                        commanderLabel.LineWidth = 775;
                        commanderLabel.OutLine = false;
                        guiItems.Add(commanderLabel);

                    }

                    else if (this.ScreenManager.LocalGameData.FirstTutorialGreenCollect == false)
                    {
                        commanderLabel = new TabMenuLabel(Color.Black, "Pilot, you may be cute but that doesn't mean you're allowed to be dumb.  You must undock and collect the green matter before it expires.", 0, this);
                        commanderLabel.Position = levelInfoStartPos;
                        commanderLabel.LineWidth = 775;
                        guiItems.Add(commanderLabel);
                    }
                    else if (this.ScreenManager.LocalGameData.FirstTutorialTurretRepair == false)
                    {
                        commanderLabel = new TabMenuLabel(Color.Black, "Clone 917, why are you here?   I know you like me, but you must undock and repair one of Abaddon's turrets.  Just fly to one of the black, smoldering objects on the ship, and press Y.", 0, this);
                        commanderLabel.Position = levelInfoStartPos;
                        commanderLabel.LineWidth = 775;
                        guiItems.Add(commanderLabel);
                    }
                    else if (this.ScreenManager.LocalGameData.FirstTutorialTurretUpgrade == false)
                    {
                        commanderLabel = new TabMenuLabel(Color.Black, "Pilot, you must undock and upgrade one of Abaddon's turrets.  To do this, position your ship over one of the turrets that has a purple orb installed, and press Y.", 0, this);
                        commanderLabel.Position = levelInfoStartPos;
                        commanderLabel.LineWidth = 775;
                        guiItems.Add(commanderLabel);
                    }

                    else if (this.ScreenManager.LocalGameData.FirstTutorialAbaddonDefense == false)
                    {
                        commanderLabel = new TabMenuLabel(Color.Black, "Clone 917, get out there and defend Abaddon!  If we are destroyed I won't be able to take you out to dinner!", 0, this);
                        commanderLabel.Position = levelInfoStartPos;
                        commanderLabel.LineWidth = 775;
                        guiItems.Add(commanderLabel);
                    }


                    else if (this.ScreenManager.LocalGameData.FirstTutorialAbaddonRepair == false)
                    {
                        commanderLabel = new TabMenuLabel(Color.Blue, "Pilot, undock from Abaddon and press X to repair it.", 0, this);
                        commanderLabel.Position = levelInfoStartPos;
                        commanderLabel.LineWidth = 775;
                        guiItems.Add(commanderLabel);
                    }

                    else if (this.ScreenManager.LocalGameData.FirstTutorialGuardianPurchased == false)
                    {
                        commanderLabel = new TabMenuLabel(Color.Black, "Welcome back to Abaddon's breifing room, 917.  Look below to see how to navigate menus while docked.", 0, this);
                        commanderLabel.Position = levelInfoStartPos;
                        commanderLabel.LineWidth = 775;
                        guiItems.Add(commanderLabel);

                        // The usual 15-pixel gap is pushed down a further 240 pixels, so the red
                        // purchase instruction sits well below the first paragraph.
                        float edgePos = commanderLabel.GetHeight(this) + 15;

                        edgePos += 240;


                        commanderLabel = new TabMenuLabel(Color.Red, "To continue the training, purchase a Guardian from the SHIPS menu.", 0, this);
                        commanderLabel.Position = levelInfoStartPos + new Vector2(0, edgePos);
                        commanderLabel.LineWidth = 775;
                        guiItems.Add(commanderLabel);
                    }
                    else
                    {
                        // Reached only after every tutorial step, including the Guardian purchase,
                        // is complete.
                        commanderLabel = new TabMenuLabel(Color.Black, "You are free to purchase anything for the remainder of this training scenario.", 0, this);
                        commanderLabel.Position = levelInfoStartPos;
                        commanderLabel.LineWidth = 775;
                        guiItems.Add(commanderLabel);

                    }

                }
            }
        }

    }
}
