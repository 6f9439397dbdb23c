/*
 * Runs the game's screen stack and the services the screens share: fonts, audio, vibration, the
 * trigger system, player and game data, and the storage device used for saves. The constructor
 * creates the managers. Initialize calls base.Initialize (which runs LoadContent), queues the
 * loading screens and registers the helper components. After that, AddScreen loads a screen's
 * content the moment the screen is added. Each Update first polls the Guide-driven storage and
 * save/load request flags, then updates screens from top to bottom so that only the topmost active
 * screen gets input. Draw renders every screen from bottom to top, first into the glow component's
 * blur target and then to the back buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.Diagnostics;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Ordered from bottom to top: the last entry is the topmost screen. Update reads it from
        /// the end, and Draw walks it from the start, so later screens are drawn on top.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Scratch copy that is refilled at the start of each Update. RemoveScreen also removes
        /// from it, so a screen removed partway through a frame is not updated later in that frame.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        /// <summary>
        /// True once the storage selector has completed, even when the user picked no device. It is
        /// cleared when the device is removed or a device change is requested.
        /// </summary>
        public bool DeviceSelected { get { return deviceSelected; } }

        InputState input = new InputState();


        bool isInitialized;

        bool traceEnabled = false;

        SpriteBatch spriteBatch;
        SpriteFont font;
        SpriteFont bigFont;
        SpriteFont smallFont;
        SpriteFont mediumFont;
        SpriteFont doorFont;
        Texture2D blankTexture;
        Texture2D loadingThing;

        /// <summary>
        /// Both static fields are set once in Initialize from the viewport. A 1920x1080 viewport
        /// gives a scale of (1.5, 1.5) and a centre of (960, 540).
        /// </summary>
        public static Vector2 scaleTo720p;
        public static Vector2 centerOfScreen;

        /// <summary>
        /// Starting equipment loaded in LoadContent. ResetData and ResetDataForCampaignFail copy
        /// these onto the player data.
        /// </summary>
        WeaponAttributes initialTurretAttributes;
        WeaponAttributes initialFixedGunAttributes;
        ShipAttributes initialShipAttributes;




        PlayerData localPlayerData = new PlayerData();
        /// <summary>
        /// Stays null until a profile signs in through AddMainMenuScreen. The sign-in check and the
        /// storage selector in Update do nothing while it is null.
        /// </summary>
        PlayerIndex? selectedPlayer = null;

        GameData localGameData = new GameData();

        #region Storage Device Management

        const double storageDisplayTime = 2.5;

        GlowComponent glowComponent;
        TrialMessageComponent trialMessageComponent;

        /// <summary>
        /// The pending storage-selector call. While it is null and the Guide is hidden, Update
        /// starts a new selector, so clearing it re-opens the selector.
        /// </summary>
        IAsyncResult result;
        
        /// <summary>
        /// Request flags raised by other code and handled in Update only while the Guide is hidden.
        /// Each handler clears its own flag.
        /// </summary>
        public bool GameLoadRequested;
        public bool GameSaveRequested;
        public bool CamapaignSaveRequested;
        public bool CampaignLoadRequest;
        public bool CampaignDeleteRequested;
        /// <summary>
        /// Set by the invite handler. The invite is forwarded only once a device is chosen and
        /// player data has finished loading.
        /// </summary>
        public bool JoinedGameInProgress;

        /// <summary>
        /// The invite arguments saved by the handler and forwarded later by Update.
        /// </summary>
        public InviteAcceptedEventArgs SavedArgs;

        bool previousLoadRequest = false;
        bool previousSaveRequested = false;

        /// <summary>
        /// One entry per campaign slot. LoadCampaignData fills all three, so LoadCampaignSlot needs
        /// a slot between 0 and 2.
        /// </summary>
        SaveData[] localSaveData = new SaveData[3];

        double loadTime;
        double saveTime;

        bool saving = false;
        bool loading = false;

        StorageDevice device;

        TriggerSystem triggerSystem;

        #endregion

        public bool AllowPurchase;
        public bool IsTrialMode;

        bool deviceSelected = false;
        /// <summary>
        /// Stops the "no device chosen" warning from being shown again each frame.
        /// </summary>
        public bool ShowedStorageMessage = false;
        /// <summary>
        /// Makes Update reset its selection state and open the storage selector again, even if a
        /// selector call is already pending.
        /// </summary>
        public bool RequestDeviceChange;

        /// <summary>
        /// Button labels passed to the storage warning message boxes.
        /// </summary>
        string[] stringArr = new string[1] {"Ok"};

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        AudioManager audioManager;
        public AudioManager AudioManager
        {
            get { return audioManager; }
        }

        VibrationManager vibrationManager;
        public VibrationManager VibrationManager
        {
            get { return vibrationManager; }
        }

        /// <summary>
        /// Gets an index representing the Player who has been chosen by the user
        /// </summary>
        public PlayerIndex? SelectedPlayer
        {
            get { return selectedPlayer; }
        }

        public SpriteFont Font
        {
            get { return font; }
        }

        public SpriteFont BigFont
        {
            get { return bigFont; }
        }

        public SpriteFont SmallFont
        {
            get { return smallFont; }
        }

        public SpriteFont MediumFont
        {
            get { return mediumFont; }
        }

        public SpriteFont DoorFont
        {
            get { return doorFont; }
        }

        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        public float RingSelectorScale { get; set; }

        public static string ShipDirectory { get; set; }
        public static string RootDirectory { get; set; }

        public PlayerData LocalPlayerData
        {
            get { return localPlayerData; }
            set { localPlayerData = value; }
        }

        public GameData LocalGameData
        {
            get { return localGameData; }
            set { localGameData = value; }
        }

        public SaveData[] LocalSaveData
        {
            get { return localSaveData; }
            set { localSaveData = value; }
        }

        public TriggerSystem TriggerSystem
        {
            get { return triggerSystem; }
            set { triggerSystem = value; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
            // The managers are only created here. They start receiving Update calls once
            // Initialize adds them to Game.Components.
            audioManager = new AudioManager(game);
            audioManager.MusicVolume = 0.55f;
            audioManager.SoundVolume = 0.75f;
            vibrationManager = new VibrationManager(game);
            vibrationManager.LeftDegradeRate = 0.04f;
            vibrationManager.RightDegradeRate = 0.04f;

            // The trigger system gets the current game-data and player-data objects, which
            // ResetData later resets together with the triggers.
            triggerSystem = new TriggerSystem(localGameData, localPlayerData);
            // The invite handler only records the invite. It can fire before sign-in or device
            // selection, so Update forwards it once those are done.
            NetworkSession.InviteAccepted += delegate(object sender, InviteAcceptedEventArgs e)
            {
                SavedArgs = e;
                JoinedGameInProgress = true;
            };
        }

        /// <summary>
        /// Handler for the loading screen's Accepted event. It first pushes a sign-in screen. Once
        /// a profile signs in, it replaces the entire stack with a background, the main menu and,
        /// in trial mode, a trial screen on top. Recording the player last is what enables the
        /// storage-device logic in Update.
        /// </summary>
        public void AddMainMenuScreen(object sender, PlayerIndexEventArgs args)
        {
            NetworkSessionType sessionType = NetworkSessionType.Local;

            ProfileSignInScreen screen = new ProfileSignInScreen(sessionType);

            screen.ProfileSignedIn += delegate(object a, EventArgs b)
            {
                MainMenuScreen mms = new MainMenuScreen();
                mms.First = true;
                screens.Clear();
                AddScreen(new BackgroundScreen(), args.PlayerIndex);
                AddScreen(mms, args.PlayerIndex);
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                {
                    this.AddScreen(new TrialScreen(), args.PlayerIndex);
                }
                this.selectedPlayer = args.PlayerIndex;
            };

            AddScreen(screen, args.PlayerIndex);
        }

        public override void Initialize()
        {
            base.Initialize();

            // The loading screen shows ContentScreen and then this prompt. Accepting the prompt
            // leads to AddMainMenuScreen.
            LoadingFinishedScreen lf = new LoadingFinishedScreen("Press any button", false);
            lf.Accepted += new EventHandler<PlayerIndexEventArgs>(AddMainMenuScreen);
            LoadingScreen.Load(this, true, null, true, new ContentScreen(), lf);
            glowComponent = new GlowComponent(Game);
            // Components with a higher DrawOrder draw later, so the trial message draws after the
            // glow overlay.
            glowComponent.DrawOrder = 100;
            Game.Components.Add(glowComponent);
            trialMessageComponent = new TrialMessageComponent(Game);
            trialMessageComponent.ScreenManager = this;
            trialMessageComponent.DrawOrder = 101;
            Game.Components.Add(trialMessageComponent);

            Game.Components.Add(audioManager);
            Game.Components.Add(vibrationManager);

            Viewport vp = Game.GraphicsDevice.Viewport;

            // Integer division: a 1281-pixel-wide viewport gives a centre x of 640.
            centerOfScreen = new Vector2(vp.Width / 2, vp.Height / 2);
            scaleTo720p = new Vector2(vp.Width / 1280.0f, vp.Height / 720.0f);

            // Screens added above came after LoadContent ran, so load their content here.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }

            // From here on AddScreen and RemoveScreen load and unload content immediately.
            isInitialized = true;
        }

        /// <summary>
        /// Used for a new game. It resets triggers, game data and player data, and restores the
        /// starting ship and guns. It also zeroes RecentCashInjections.
        /// </summary>
        public void ResetData()
        {
            localGameData.Reset();
            triggerSystem.ResetTriggers();
            localPlayerData.InitalizeNewGame("placeHolder");
            localPlayerData.CurrentShipAttributes = initialShipAttributes;
            localPlayerData.ForwardGunAttributes = initialFixedGunAttributes;
            localPlayerData.TurretAttributes = initialTurretAttributes;
            localPlayerData.RecentCashInjections = 0;
        }


        /// <summary>
        /// Same as ResetData except that RecentCashInjections is kept, so the count that
        /// LoadCampaignSlot adds to after a loss survives the reset.
        /// </summary>
        public void ResetDataForCampaignFail()
        {
            localGameData.Reset();
            triggerSystem.ResetTriggers();
            localPlayerData.InitalizeNewGame("placeHolder");
            localPlayerData.CurrentShipAttributes = initialShipAttributes;
            localPlayerData.ForwardGunAttributes = initialFixedGunAttributes;
            localPlayerData.TurretAttributes = initialTurretAttributes;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;



            // Static, so other code can build asset paths without holding a ScreenManager.
            RootDirectory = content.RootDirectory;
            ShipDirectory = RootDirectory + "/" + "Ships" + "/";

            // These must be loaded before ResetData runs on the next line, because ResetData
            // copies them into the player data.
            initialShipAttributes = content.Load<ShipAttributes>("playerfighter1");

            initialFixedGunAttributes = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun1");
            initialTurretAttributes = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret1");

            ResetData();


            spriteBatch = new SpriteBatch(GraphicsDevice);
            doorFont = content.Load<SpriteFont>("doorfont");
            font = content.Load<SpriteFont>("menufont");
            bigFont = content.Load<SpriteFont>("BigFont");
            smallFont = content.Load<SpriteFont>("smallFont");
            mediumFont = content.Load<SpriteFont>("mediummenuFont");
            SpriteFont sf = content.Load<SpriteFont>("lucida2");
            blankTexture = content.Load<Texture2D>("blank");
            loadingThing = content.Load<Texture2D>(@"images/loadingthing");

            audioManager.LoadSong("AbaddonMain", "Music/AbaddonMain");
            audioManager.LoadSong("EnemyCampaign", "Music/AbaddonCampaign1");
            audioManager.LoadSong("HumanCampaign", "Music/AbaddonCampaign2");
            audioManager.LoadSong("AbaddonTitle", "Music/AbaddonTitle");
            


            // Title music starts as soon as content is loaded, before any screen is shown.
            audioManager.PlaySong("AbaddonTitle");


            AbaddonContent.LoadPreContent(content);

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }

            // The glow component is disposed here even though it is also registered in
            // Game.Components.
            glowComponent.Dispose();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Completes the "no device chosen" warning box. The flag is set only once the box has
        /// closed, so Update does not show it again.
        /// </summary>
        private void Confirmwarning(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
            ShowedStorageMessage = true;
        }

        /// <summary>
        /// Completes the "device removed" warning box. ShowedStorageMessage was already cleared, so
        /// a later empty selection can warn again.
        /// </summary>
        private void Confirmwarning2(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }

        /// <summary>
        /// Does nothing unless the Guide is hidden and a connected device exists. When it runs, it
        /// loads the slot into localSaveData and then copies it into the live game and player data.
        /// Passing previousLoss counts one more cash injection.
        /// </summary>
        public void LoadCampaignSlot(int slot, bool previousLoss)
        {
            if (!Guide.IsVisible && device != null && device.IsConnected)
            {
                BuyLists.LoadStoryModeLists(69, Game.Content);
                localSaveData[slot] = SaveData.LoadSlot(device, localGameData, localPlayerData, slot);
                SaveData.LoadGame(localSaveData[slot], LocalGameData, LocalPlayerData);

                if (previousLoss)
                {
                    localPlayerData.RecentCashInjections++;
                }
            }
        }

        /// <summary>
        /// Refreshes all three slot summaries from the device. Update uses it as the LoadingPopup
        /// callback after a delete or a load request.
        /// </summary>
        public void LoadCampaignData(LoadingArgs args)
        {
            for (int i = 0; i < localSaveData.Length; i++)
            {
                localSaveData[i] = SaveData.LoadSlot(device, localGameData, localPlayerData, i);
            }
        }

        /// <summary>
        /// Runs as a LoadingPopup callback. Any exception while writing is turned into an error
        /// message screen instead of being thrown further.
        /// </summary>
        public void SavePlayerData(LoadingArgs args)
        {
            try
            {
                localPlayerData.WritePowerOrbsToFile(device);
            }
            catch
            {
                AddScreen(new MessageBoxScreen("Error saving!"), null);
            }
        }

        public void LoadPlayerData(LoadingArgs args)
        {
            // ReadFromFile reports failure by returning the exception rather than throwing it.
            Exception e = localPlayerData.ReadFromFile(device, this);

            if (e != null)
            {
                // A truncated or unreadable save shows a warning and requests a save, so Update
                // rewrites the data while NeedsToBeSaved is set. Other returned exceptions show
                // nothing and leave SetOptions false.
                if (e is EndOfStreamException || e is ContentLoadException)
                {
                    AddScreen(new MessageBoxScreen("Error in loading player data!  Information may have been lost!"), null);
                    GameSaveRequested = true;
                }
            }
            else
            {
                // Set only after a successful read.
                SetOptions = true;
            }
        }

        public bool SetOptions = false;

        public void ShutOffNoise()
        {
            AudioManager.StopAllSounds();
            this.VibrationManager.ShutOffAllVibration();
        }

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {

            // Re-read every frame so that a purchase made during play is picked up.
            IsTrialMode = Guide.IsTrialMode;
            #region Trigger Stuff

            // Triggers advance before the storage logic and before the screens each frame.
            triggerSystem.Update(gameTime);

            #endregion

            // While a chosen player is signed out and the window is active, a sign-in screen is
            // pushed. Its handler does nothing, so signing in again just lets play continue.
            if (selectedPlayer != null)
            {
                if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[selectedPlayer.Value] == null)
                {
                    if (Game.IsActive)
                    {
                        NetworkSessionType sessionType = NetworkSessionType.Local;

                        ProfileSignInScreen screen = new ProfileSignInScreen(sessionType);

                        screen.ProfileSignedIn += delegate(object a, EventArgs b)
                        {
                        };

                        this.AddScreen(screen, this.selectedPlayer);
                    }
                }
            }

#region Storage Device Manager

            // Starts the storage selector when none is pending, or when a change is requested, but
            // only for a signed-in chosen player.
            if ((!Guide.IsVisible && result == null)||RequestDeviceChange)
            {

                if (selectedPlayer != null)
                {
                    if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[selectedPlayer.Value] != null)
                    {

                        // A change request discards the previous selection, so the steps below
                        // treat the new selection as a first-time choice.
                        if(RequestDeviceChange)
                        {
                            result = null;
                            RequestDeviceChange = false;
                            deviceSelected = false;
                            ShowedStorageMessage = false;
                        }

                        try
                        {
                            result = Guide.BeginShowStorageDeviceSelector(selectedPlayer.Value, null, null);
                        }
                        catch
                        {
                            result = null;
                        }
                    }
                }
            }

            if (result != null && deviceSelected == false)
            {
                if (result.IsCompleted)
                {
                    // The device is null when the user cancels the selector, but deviceSelected is
                    // still set. Raising GameLoadRequested together with NeedsToBeLoaded starts
                    // the player-data load further down.
                    device = Guide.EndShowStorageDeviceSelector(result);
                    deviceSelected = true;
                    GameLoadRequested = true;
                    localPlayerData.NeedsToBeLoaded = true;
                }
            }

            // An accepted invite is forwarded only after the player data has loaded, which clears
            // NeedsToBeLoaded.
            if (deviceSelected && selectedPlayer != null && !localPlayerData.NeedsToBeLoaded)
            {
                if (JoinedGameInProgress)
                {
                    NetworkSessionComponent.InviteAccepted(this, SavedArgs);
                    JoinedGameInProgress = false;
                }
            }

            // Warns once when the selection finished without a device. When a device was chosen,
            // it just marks the message as handled.
            if (deviceSelected  && ShowedStorageMessage == false && Guide.IsVisible == false && result != null)
            {
                if (device == null)
                {
                    Guide.BeginShowMessageBox("Storage Device", "You have neglected to choose a device.  Data will not be saved!  Go to the options menu to choose a device.", stringArr, 0, MessageBoxIcon.Warning, Confirmwarning, null);
                }
                else
                {
                    ShowedStorageMessage = true;
                }
            }

            if (device != null)
            {
                // On removal every selection field is reset. Once the warning box closes and the
                // Guide is hidden again, result is null, so the selector opens again by itself.
                if (device.IsConnected == false && deviceSelected == true && Guide.IsVisible == false)
                {
                    Guide.BeginShowMessageBox("Storage Device", "You have removed the current storage device.  Game data will not be saved!  Go to the options menu (from the main menu) to choose a device.", stringArr, 0, MessageBoxIcon.Warning, Confirmwarning2, null);
                    device = null;
                    ShowedStorageMessage = false;
                    result = null;
                    RequestDeviceChange = false;
                    deviceSelected = false;
                }
            }

            // Saves the current slot. This waits for the Guide to be hidden, because a Guide
            // dialog may be on screen.
            if (CamapaignSaveRequested && Guide.IsVisible == false)
            {
                SaveData.SaveGame(device, localGameData, localPlayerData, localGameData.CurrentSlot, this);
                
                CamapaignSaveRequested = false;
            }

            // After a delete the load request is raised, so the block below refreshes the slot
            // list in the same Update unless the Guide has become visible.
            if (CampaignDeleteRequested && Guide.IsVisible == false)
            {
                SaveData.DeleteSlot(device, localGameData.CurrentSlot);
                CampaignDeleteRequested = false;
                CampaignLoadRequest = true;
            }

            if (CampaignLoadRequest && Guide.IsVisible == false)
            {
                CampaignLoadRequest = false;
                LoadingArgs args = new LoadingArgs();
                args.Device = device;
                LoadingPopup.Load(this, true, LoadCampaignData, args);
            }

            // Without a connected device the flag stays set, so loading is retried every frame
            // until a device is available.
            if (GameLoadRequested && localPlayerData.NeedsToBeLoaded && Guide.IsVisible == false)
            {
                if (device != null && device.IsConnected == true)
                {
                    LoadingArgs args = new LoadingArgs();
                    args.Device = device;
                    args.LoadType = LoadType.Reading;
                    LoadingPopup.Load(this, true, this.LoadPlayerData, args);
                    GameLoadRequested = false;                    
                }                
            }

            // This flag is cleared even when no device is connected, so such a save request is not
            // retried.
            if (GameSaveRequested && localPlayerData.NeedsToBeSaved && Guide.IsVisible == false)
            {
                if (device != null && device.IsConnected == true)
                {
                    LoadingArgs args = new LoadingArgs();
                    args.Device = device;
                    args.LoadType = LoadType.Writing;
                    LoadingPopup.Load(this, true, this.SavePlayerData, args);
                }

                GameSaveRequested = false;
            }
#endregion

            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // When the window is inactive, otherScreenHasFocus starts true, so no screen gets
            // input that frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;
            bool multipleScreensAllowed = true;
            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // The screen is popped before its Update runs, so a screen added during the loop
                // is not reached this frame.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, multipleScreensAllowed);

                // Only screens that are transitioning on or active can take focus or cover the
                // screens below them.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;

                    // After the first active screen that forbids it, every screen below it is told
                    // that multiple active screens are not allowed.
                    if (!screen.AllowsMultipleActive)
                        multipleScreensAllowed = false;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }

        /// <summary>
        /// Prints a trace message showing what screens are active and visible, to make
        /// it easier to diagnose problems with the screen management logic.
        /// </summary>
        void TraceScreens()
        {
            // Names are listed from bottom to top.
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The screens' glow goes into the glow component's blur target first, before the
            // scene itself is drawn.
            GraphicsDevice.SetRenderTarget(0, glowComponent.ResolveBlurTarget);
            // The blur target is cleared to black, and every screen, from bottom to top, adds its
            // glow pass to it.
            GraphicsDevice.Clear(Color.Black);
            foreach (GameScreen screen in screens)
            {
                screen.DrawGlow(gameTime);
            }
            // Restores the back buffer before the normal pass.
            GraphicsDevice.SetRenderTarget(0, null);

            // Only the colour target is cleared, to transparent black, before the screens draw.
            GraphicsDevice.Clear(ClearOptions.Target, Color.TransparentBlack, 1.0f, 0);

            foreach (GameScreen screen in screens)
            {
                screen.Draw(gameTime);
            }
        }


        /// <summary>
        /// CanPlayerBuyGame fills pf through the ref parameter. The marketplace opens only when the
        /// player is allowed to buy; otherwise an error sound plays and the method returns false.
        /// </summary>
        public bool PurchaseGame(PlayerIndex index, ref PurchaseFailure pf)
        {
            if (Extensions.CanPlayerBuyGame(index, ref pf))
            {
                Guide.ShowMarketplace(index);
                return true;
            }
            else
            {
                AudioManager.PlaySound("MenuError");

                return false;
            }            
        }

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // IsExiting is reset so that a screen added again after exiting does not remove itself
            // straight away.
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }


        public void AddConversationScreen()
        {
            // The asset name comes from the conversation the trigger system currently has
            // selected.
            Conversation c = Game.Content.Load<Conversation>("Conversations/" + triggerSystem.CurrentConversationString);

            AddScreen(new ConversationScreen(c), null);
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also removed from the per-frame copy, so a screen closed partway through Update is
            // not updated after it has gone.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color((byte)0, (byte)0, (byte)0, (byte)alpha));

            spriteBatch.End();
        }


        #endregion
    }
}
