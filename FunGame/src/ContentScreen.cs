/*
 * Preloads the game's data and media once and then removes its own screen. LoadContent pulls ship,
 * weapon, conversation, power orb, texture and sound assets through the game's shared
 * ContentManager. It registers the purchasable ships, fixed guns and turrets in BuyLists under
 * each asset's Name. It passes projectile path lists to ProjectileTextures, loads mode textures,
 * icons and sounds, and connects the trigger system's conversation callback to the screen manager.
 * Most other loads go into locals that are never read: ContentManager keeps each loaded asset by
 * name, so this warms that cache for later Load calls. Update then calls ExitScreen on the
 * screen's first update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// A screen whose only work is the loading in LoadContent and the exit in Update. It draws
    /// nothing of its own.
    /// </summary>
    class ContentScreen : GameScreen
    {
        /// <summary>
        /// Both transition times are set to zero, so no time is spent fading this screen on when it
        /// is added or off when it exits. The screen leaves in the same frame its first Update
        /// runs.
        /// </summary>
        public ContentScreen()
        {
            TransitionOnTime = new TimeSpan(0);
            TransitionOffTime = new TimeSpan(0);
        }

        /// <summary>
        /// Ordered bulk loading. It sets the content manager on ProjectileTextures and registers
        /// buy lists. It loads conversations and projectile data, maps ship types, warms the cache
        /// with attribute, power orb, texture and sound assets, and wires the trigger system. A
        /// missing or misnamed asset makes the matching Load throw, so loading stops at that point
        /// and every later step in this method is skipped.
        /// </summary>
        public override void LoadContent()
        {
            // This is the Game's own ContentManager, not a private one, so everything loaded here
            // stays cached on it. Other code that loads the same asset name through Game.Content
            // gets the instance already loaded here instead of reading it again.
            Microsoft.Xna.Framework.Content.ContentManager content = ScreenManager.Game.Content;
            
            
            // Assigned before any ProjectileTextures call further down, including LoadAttributes
            // and LoadTextures.
            ProjectileTextures.Content = content;

            // Each purchasable ship is loaded and added to BuyLists under the Name stored inside
            // the asset, not under its asset path. Renaming the file therefore leaves the key
            // unchanged, and editing Name inside the asset changes it. The calls run fighter,
            // bomber and frigate for tier 1, then tier 2, then tier 3.
            ShipAttributes s = content.Load<ShipAttributes>("PlayerFighter1");
            string sName = s.Name;
            BuyLists.AddShip(sName, s);

            s = content.Load<ShipAttributes>("PlayerBomber1");
            sName = s.Name;
            BuyLists.AddShip(sName, s);

            s = content.Load<ShipAttributes>("PlayerFrigate1");
            sName = s.Name;
            BuyLists.AddShip(sName, s);
            
            s = content.Load<ShipAttributes>("PlayerFighter2");
            sName = s.Name;
            BuyLists.AddShip(sName, s);
            
            s = content.Load<ShipAttributes>("PlayerBomber2");
            sName = s.Name;
            BuyLists.AddShip(sName, s);
            
            s = content.Load<ShipAttributes>("PlayerFrigate2");
            sName = s.Name;
            BuyLists.AddShip(sName, s);

            s = content.Load<ShipAttributes>("PlayerFighter3");
            sName = s.Name;
            BuyLists.AddShip(sName, s);

            s = content.Load<ShipAttributes>("PlayerBomber3");
            sName = s.Name;
            BuyLists.AddShip(sName, s);
           

            s = content.Load<ShipAttributes>("PlayerFrigate3");
            sName = s.Name;
            BuyLists.AddShip(sName, s);

            // The three gunboat tiers are registered after all nine fighter, bomber and frigate
            // entries. That makes twelve AddShip calls in total.
            s = content.Load<ShipAttributes>("PlayerGunboat1");
            sName = s.Name;
            BuyLists.AddShip(sName, s);

            s = content.Load<ShipAttributes>("PlayerGunboat2");
            sName = s.Name;
            BuyLists.AddShip(sName, s);

            s = content.Load<ShipAttributes>("PlayerGunboat3");
            sName = s.Name;
            BuyLists.AddShip(sName, s);


            // Fifteen fixed guns in three tiers each: laser gun, rocket launcher, beam gun, bomb
            // gun and rail gun. All are WeaponAttributes assets. Only the AddFixedGun call, as
            // opposed to AddTurret further down, decides which list each one goes into.
            WeaponAttributes w = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun1");
            string wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun2");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun3");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher1");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher2");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher3");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun1");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun2");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun3");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerBombGun1");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerBombGun2");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerBombGun3");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);


            // The rail gun tiers close the fixed gun list. Like the others, each is keyed by its
            // own Name.
            w = content.Load<WeaponAttributes>("Weapons/PlayerRailGun1");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRailGun2");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRailGun3");
            wName = w.Name;
            BuyLists.AddFixedGun(wName, w);

            // Fifteen turrets in three tiers each: laser, beam, seeker, rocket and rail. They have
            // the same WeaponAttributes type as the fixed guns but go to the turret list through
            // AddTurret.
            w = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret1");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret2");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret3");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret1");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret2");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret3");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret1");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret2");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret3");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret1");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret2");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret3");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret1");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret2");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            w = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret3");
            wName = w.Name;
            BuyLists.AddTurret(wName, w);

            // Icons receives the manager itself and does its own loading from it.
            Icons.LoadContent(content);

            // Resources.Back is the BACK menu label, a string: nothing is loaded here.
            string _back = Resources.Back;
            // The five mode conversations are loaded into locals that are never read, so their
            // only effect here is to place them in the ContentManager cache.
            Conversation c = content.Load<Conversation>("Conversations/Practice");
            Conversation c2 = content.Load<Conversation>("Conversations/Assault");
            Conversation c3 = content.Load<Conversation>("Conversations/Survival");
            Conversation c4 = content.Load<Conversation>("Conversations/Intercept");
            Conversation c5 = content.Load<Conversation>("Conversations/PowerOrb");

            // Projectile attribute asset paths, written with backslash separators.
            // ProjectileTextures.LoadAttributes gets them exactly as given, so a new projectile
            // type needs its path added to this array.
            string[] projectilesAndTheirAttributes = { "Projectiles\\Beam", "Projectiles\\BeamDouble",
                "Projectiles\\BeamLarge", "Projectiles\\BeamSmall", "Projectiles\\BigSeeker",
                "Projectiles\\Bomb", "Projectiles\\Bomb2", "Projectiles\\Bomb3", "Projectiles\\Bomblet",
                "Projectiles\\Bomblet2", "Projectiles\\Bomblet3", "Projectiles\\LargeRocket", 
                "Projectiles\\Laser1", "Projectiles\\Laser2", "Projectiles\\Laser3", "Projectiles\\LaserT",
                "Projectiles\\LaserT2", "Projectiles\\Rocket", "Projectiles\\Rocket2", "Projectiles\\Rocket3",
                "Projectiles\\seeker", "Projectiles\\seeker2", "Projectiles\\Seeker", "Projectiles\\Seeker2",
                "Projectiles\\PlayerSeeker1", "Projectiles\\PlayerSeeker2", "Projectiles\\PlayerSeeker3",
                "Projectiles\\Rail", "Projectiles\\AbaddonRail", "Projectiles\\Shockwave", "Projectiles\\Fire", "Projectiles\\PurpleRail"
            };
			// Passes only paths; this call gets no ContentManager argument.
			ProjectileTextures.LoadAttributes(projectilesAndTheirAttributes);

            // Formations name their ships by ShipType; each loads the ship asset of the same name.
            foreach (ShipType shipType in Enum.GetValues(typeof(ShipType)))
                if (shipType != ShipType.None) ShipHelper.AddMapping(shipType, shipType.ToString());

            // Carrier, gate, blank ship, friendly station and the enemy station parts and center
            // are loaded only to be cached. Their locals, and the reused s, are not read
            // afterwards.
            ShipAttributes carrier = content.Load<ShipAttributes>("PlayerCarrier");
            ShipAttributes gate = content.Load<ShipAttributes>("Gate");
            ShipAttributes blankShip = content.Load<ShipAttributes>("BlankShip");
            ShipAttributes friendlyStation = content.Load<ShipAttributes>("FriendlyStation");
            s = content.Load<ShipAttributes>("EnemyStationPart1");
            s = content.Load<ShipAttributes>("EnemyStationPart2");
            s = content.Load<ShipAttributes>("EnemyStationPart3");
            s = content.Load<ShipAttributes>("EnemyStationPart4");
            s = content.Load<ShipAttributes>("EnemyStationCenter");

            // These twelve player ships were already loaded and registered at the top of this
            // method. Because ContentManager keeps assets by name, these repeat loads return the
            // cached instances and read nothing new.
            s = content.Load<ShipAttributes>("PlayerFighter1");
            s = content.Load<ShipAttributes>("PlayerBomber1");
            s = content.Load<ShipAttributes>("PlayerFrigate1");
            s = content.Load<ShipAttributes>("PlayerGunboat1");

            s = content.Load<ShipAttributes>("PlayerFighter2");
            s = content.Load<ShipAttributes>("PlayerBomber2");
            s = content.Load<ShipAttributes>("PlayerFrigate2");
            s = content.Load<ShipAttributes>("PlayerGunboat2");

            s = content.Load<ShipAttributes>("PlayerFighter3");
            s = content.Load<ShipAttributes>("PlayerBomber3");
            s = content.Load<ShipAttributes>("PlayerFrigate3");
            s = content.Load<ShipAttributes>("PlayerGunboat3");

            // Weapon attribute assets loaded for caching. Reading Name into wName has no lasting
            // effect because wName is overwritten by each following line and never used.
            wName = content.Load<WeaponAttributes>("Weapons/AbaddonBeamTurret").Name;
            wName = content.Load<WeaponAttributes>("Weapons/AbaddonLaserTurret").Name;
            wName = content.Load<WeaponAttributes>("Weapons/AbaddonLaserTurretDamaged").Name;
            wName = content.Load<WeaponAttributes>("Weapons/AbaddonSeekerTurret").Name;
            wName = content.Load<WeaponAttributes>("Weapons/AbaddonRocketTurret").Name;
            wName = content.Load<WeaponAttributes>("Weapons/AbaddonRailTurret").Name;

            // The blank weapon is cached alongside the station and enemy weapons.
            wName = content.Load<WeaponAttributes>("Weapons/BlankWeapon").Name;

            // These tiers repeat the fixed gun and turret assets registered above, which come back
            // from the cache. ShockEmitter and MiniGun appear only in these three tiers, so they
            // are cached but not added to any buy list.
            wName = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerBombGun1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerShockEmitter1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerMiniGun1").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret1").Name;

            wName = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerBombGun2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerShockEmitter2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerMiniGun2").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret2").Name;
            
            wName = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerBombGun3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerShockEmitter3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerMiniGun3").Name;
            wName = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret3").Name;

            // Station turret variants, cached for whatever code later loads them by the same
            // names.
            wName = content.Load<WeaponAttributes>("Weapons/StationBeamTurret").Name;
            wName = content.Load<WeaponAttributes>("Weapons/StationRocketTurret").Name;
            wName = content.Load<WeaponAttributes>("Weapons/StationPartSeekerTurret").Name;
            wName = content.Load<WeaponAttributes>("Weapons/StationSeekerTurret").Name;
            wName = content.Load<WeaponAttributes>("Weapons/StationCenterBeamTurret").Name;

            // The basic laser turret is the last weapon asset cached before the power orbs.
            wName = content.Load<WeaponAttributes>("Weapons/BasicLaserTurret").Name;

            // The four power orb attribute files are loaded into locals that are never read, so,
            // as with the conversations, only the cache keeps them.
            PowerOrbAttributes powerOrbFileEmerald = content.Load<PowerOrbAttributes>("PowerOrbs/Emerald");
            PowerOrbAttributes powerOrbFilePearl = content.Load<PowerOrbAttributes>("PowerOrbs/Pearl");
            PowerOrbAttributes powerOrbFileRuby = content.Load<PowerOrbAttributes>("PowerOrbs/Ruby");
            PowerOrbAttributes powerOrbFileSapphire = content.Load<PowerOrbAttributes>("PowerOrbs/Sapphire");

            // From here on each texture is loaded only to fill the cache, and none of these locals
            // is read again. The groups cover HUD bars and frames, ship and glow images, icons,
            // faces, GUI boxes, docking buttons, end-of-game banners, effects, turrets, credits
            // and lobby art.
            Texture2D t = content.Load<Texture2D>("Images/bar_abaddon");
            Texture2D d = content.Load<Texture2D>("Images/abaddonFrame");
            Texture2D df = content.Load<Texture2D>("Images/abaddonFrameRed");
            Texture2D _orb = content.Load<Texture2D>("Images/orb");

            // Player ship images and their glow layers, plus the friendly station image.
            Texture2D _shipPlayerCarrier = content.Load<Texture2D>("Images/PlayerCarrier");
            Texture2D _shipPlayerCruiser = content.Load<Texture2D>("Images/HeroCruiser");
            Texture2D _shipPlayerFighter = content.Load<Texture2D>("Images/HeroFighter");
            Texture2D _shipPlayerFrigate = content.Load<Texture2D>("Images/HeroFrigate");
            Texture2D _shipPlayerGunboat = content.Load<Texture2D>("Images/HeroGunboat");
            Texture2D _shipPlayerCruiserGlow = content.Load<Texture2D>("Images/HeroCruiserGlow");
            Texture2D _shipPlayerFighterGlow = content.Load<Texture2D>("Images/HeroFighterGlow");
            Texture2D _shipPlayerFrigateGlow = content.Load<Texture2D>("Images/HeroFrigateGlow");
            Texture2D _shipPlayerGunboatGlow = content.Load<Texture2D>("Images/HeroGunboatGlow");
            Texture2D _shipFriendlyStation = content.Load<Texture2D>("Images/FriendlyStation");

            // The option bar and arrow textures are cached next to the ship images.
            Texture2D overlayTexture = content.Load<Texture2D>("images/optionbar");
            Texture2D arrowTexture = content.Load<Texture2D>("Images/arrow");

            Texture2D _shipIconArmor = content.Load<Texture2D>("Images/BARarmor");
            Texture2D _shipIconShield = content.Load<Texture2D>("Images/BARshield");
            Texture2D _shipIconEnergy = content.Load<Texture2D>("Images/BARenergy");

            Texture2D _BlankWeapon = content.Load<Texture2D>("Images/BlankWeapon");

            Texture2D _cloudTexture = content.Load<Texture2D>("Images/clouds");

            // Enemy ship and station images, including the separate side and center pieces of the
            // enemy station.
            Texture2D _shipEnemyCarrier = content.Load<Texture2D>("Images/EnemyCarrier");
            Texture2D _shipEnemyCruiser = content.Load<Texture2D>("Images/EnemyCruiser");
            Texture2D _shipEnemyFighter = content.Load<Texture2D>("Images/EnemyFighter");
            Texture2D _shipEnemyFighter2 = content.Load<Texture2D>("Images/EnemyFighter2");
            Texture2D _shipEnemyFrigate = content.Load<Texture2D>("Images/EnemyFrigate");
            Texture2D _shipEnemyBattleCruiser = content.Load<Texture2D>("Images/EnemyBattleCruiser");
            Texture2D _shipEnemyStationSide = content.Load<Texture2D>("Images/EnemyStationSide");
            Texture2D _shipEnemyStationCenter = content.Load<Texture2D>("Images/EnemyStationCenter");
            Texture2D _shipEnemyGunboat = content.Load<Texture2D>("Images/EnemyGunboat");
            Texture2D _shipEnemyTransport = content.Load<Texture2D>("Images/EnemyTransport");
            Texture2D _shipEnemyTransport2 = content.Load<Texture2D>("Images/EnemyTransport2");
            Texture2D _shipEnemyTransport3 = content.Load<Texture2D>("Images/EnemyTransport3");

            Texture2D _engine = content.Load<Texture2D>("Images/engine");
            Texture2D _explosion = content.Load<Texture2D>("Images/explosion");
            Texture2D _explosionParticle = content.Load<Texture2D>("Images/explosionParticle");
            // Character face images and the title screen image, each cached under its own asset
            // path.
            Texture2D _faceCommander = content.Load<Texture2D>("Images/FaceCommander");
            Texture2D _faceCommunicationOfficer = content.Load<Texture2D>("Images/FaceCommunicationsOfficer");
            Texture2D _faceEngineer = content.Load<Texture2D>("Images/FaceEngineer");
            Texture2D _faceAlienMale = content.Load<Texture2D>("Images/FaceAlienMale");
            Texture2D _faceAlienFemale = content.Load<Texture2D>("Images/FaceAlienFemale");
            Texture2D _faceCouncil = content.Load<Texture2D>("Images/FaceCouncil");
            Texture2D _facePlayer = content.Load<Texture2D>("Images/FacePlayer");
            Texture2D _faceEnemy = content.Load<Texture2D>("Images/FaceEnemy");
            Texture2D _faceMale = content.Load<Texture2D>("Images/FaceMale");
            Texture2D _faceHero = content.Load<Texture2D>("Images/FaceHero");
            Texture2D _faceFather = content.Load<Texture2D>("Images/FaceFather");
            Texture2D _faceAlienThird = content.Load<Texture2D>("Images/FaceAlienThird");
            Texture2D _titleScreen = content.Load<Texture2D>("titleScreen720p");
            Texture2D _tara = content.Load<Texture2D>("images/tara");
            Texture2D _fire = content.Load<Texture2D>("Images/fire");
            Texture2D _gate = content.Load<Texture2D>("Images/gate");
            Texture2D _guiBox = content.Load<Texture2D>("Images/guiBox");
            Texture2D _guiBox2 = content.Load<Texture2D>("Images/guiBox2");
            Texture2D _guiBox3 = content.Load<Texture2D>("Images/guiBox3");
            Texture2D _iguiBox = content.Load<Texture2D>("Images/iguiBox");
            Texture2D _guiBoxLong = content.Load<Texture2D>("Images/guiBoxLong");
            Texture2D _guiSeperator = content.Load<Texture2D>("Images/guiSeperator");
            Texture2D _healthBar = content.Load<Texture2D>("Images/HealthBar");
            Texture2D _iconAbaddon = content.Load<Texture2D>("Images/iconAbaddon");
            Texture2D _iconFormation = content.Load<Texture2D>("Images/iconFormation");
            Texture2D _iconFormationSupply = content.Load<Texture2D>("Images/iconFormationSupply");
            Texture2D _iconEnemyStation = content.Load<Texture2D>("Images/iconEnemyStation");
            Texture2D _iconFriendlyStation = content.Load<Texture2D>("Images/iconFriendlyStation");
            Texture2D _iconGate = content.Load<Texture2D>("Images/iconGate");
            Texture2D _iconPlayer = content.Load<Texture2D>("Images/iconPlayer");
            Texture2D _pilotInfoHalf = content.Load<Texture2D>("Images/pilotInfoHalf");

            Texture2D _spinner3 = content.Load<Texture2D>("images/spinner3");
            Texture2D _spinner2 = content.Load<Texture2D>("images/spinner2");
            Texture2D _blackFade = content.Load<Texture2D>("images/BlackFade");

            // Docking door, the eight docking buttons and the dock prompt image.
            Texture2D _dockingDoor = content.Load<Texture2D>("Images/DockingDoor");
            Texture2D _dockingButton1 = content.Load<Texture2D>("Images/DockingButton1");
            Texture2D _dockingButton2 = content.Load<Texture2D>("Images/DockingButton2");
            Texture2D _dockingButton3 = content.Load<Texture2D>("Images/DockingButton3");
            Texture2D _dockingButton4 = content.Load<Texture2D>("Images/DockingButton4");
            Texture2D _dockingButton5 = content.Load<Texture2D>("Images/DockingButton5");
            Texture2D _dockingButton6 = content.Load<Texture2D>("Images/DockingButton6");
            Texture2D _dockingButton7 = content.Load<Texture2D>("Images/DockingButton7");
            Texture2D _dockingButton8 = content.Load<Texture2D>("Images/DockingButton8");
            Texture2D _DockWithAbaddon = content.Load<Texture2D>("Images/DockWithAbaddon");


            // Textures for the mission outcome screens: success, failure, completed, status,
            // promotion, rank points earned and power orb.
            Texture2D _successTexture = content.Load<Texture2D>("Images/egsuccess");
            Texture2D _failureTexture = content.Load<Texture2D>("Images/egfailure");
            Texture2D _completedTexture = content.Load<Texture2D>("Images/egcompleted");
            Texture2D _statusTexture = content.Load<Texture2D>("Images/egmissionstatus");
            Texture2D _promotionTexture = content.Load<Texture2D>("Images/egpromotion");
            Texture2D _rankPointsEarnedTexture = content.Load<Texture2D>("Images/egrankpointsearned");
            Texture2D _powerOrbTexture = content.Load<Texture2D>("Images/egpowerorb");

            Texture2D _shield = content.Load<Texture2D>("Images/shield");

            Texture2D _invIcon = content.Load<Texture2D>("Images/invulnerability1");
            Texture2D _invIcon2 = content.Load<Texture2D>("Images/invulnerability2");

            Texture2D _icon2 = content.Load<Texture2D>("Images/Greenmatter");

            Texture2D _findIcon = content.Load<Texture2D>("Images/lensFlare");

            // Lightning and the five power orb frame images.
            Texture2D _lightTexture = content.Load<Texture2D>("Images/lightning");
            Texture2D _powerOrb = content.Load<Texture2D>("Images/PowerOrb1");
            Texture2D _powerOrb2 = content.Load<Texture2D>("Images/PowerOrb2");
            Texture2D _powerOrb3 = content.Load<Texture2D>("Images/PowerOrb3");
            Texture2D _powerOrb4 = content.Load<Texture2D>("Images/PowerOrb4");
            Texture2D _powerOrb5 = content.Load<Texture2D>("Images/PowerOrb5");

            Texture2D _whiteBox = content.Load<Texture2D>("Images/inventoryBox");
            Texture2D _whiteBoxSelected = content.Load<Texture2D>("Images/inventoryBoxSelected");
            Texture2D _whiteBoxSelectedMerged = content.Load<Texture2D>("Images/inventorySelectedMerge");

            Texture2D _shockCircle01 = content.Load<Texture2D>("Images/shockcircle1");
            Texture2D _shockCircle02 = content.Load<Texture2D>("Images/shockcircle2");
            Texture2D _shockCircleDark = content.Load<Texture2D>("Images/shockcircleDark");

            Texture2D _smoke = content.Load<Texture2D>("Images/smoke");
            Texture2D _smoke2 = content.Load<Texture2D>("Images/smoke2");
            Texture2D _smoke3 = content.Load<Texture2D>("Images/smoke3");

            Texture2D _target = content.Load<Texture2D>("Images/Target");
            
            // Each GameMode is paired with its image through AbaddonContent. Deathmatch uses the
            // ModeVersus image, so the image name and the enum value do not match for that mode.
            AbaddonContent.LoadModeTexture(GameMode.Assault, "Images\\ModeAssault", content);
            AbaddonContent.LoadModeTexture(GameMode.Intercept, "Images\\ModeIntercept", content);
            AbaddonContent.LoadModeTexture(GameMode.Practice, "Images\\ModePractice", content);
            AbaddonContent.LoadModeTexture(GameMode.Survival, "Images\\ModeSurvival", content);
            AbaddonContent.LoadModeTexture(GameMode.Deathmatch, "Images\\ModeVersus", content);

            // Projectile texture paths, passed as a plain array like the attribute list above.
            // Some paths, such as shield, orb, engine and the invulnerability images, are also
            // loaded directly above under forward-slash paths.
            string[] projectilesAndTheirTextures = {
	            "Images\\seeker", "Images\\Bomb", "Images\\bomb", "Images\\seekerenemy", "Images\\line",
                "Images\\line2", "Images\\line3", "Images\\line4", "Images\\Laser1", "Images\\Laser1enemy", 
                "Images\\Laser2", "Images\\Laser3", "Images\\LaserT", "Images\\Missile", "Images\\Missileenemy",
                "Images\\LaserTenemy", "Images\\Beam", "Images\\BeamEnemy", "Images\\PowerOrb4", "Images\\BeamGenerator",
                "Images\\Fire", "Images\\orb", "Images\\Orb", "Images\\purplething", "Images\\engine", "Images\\engineEnemy",
                "Images\\Rail", "Images\\RailEnemy", "Images\\invulnerability1", "Images\\invulnerability2", 
                "Images\\shield", "Images\\squadLeaderAura"
            };
            // Comes after LoadAttributes and after the Content assignment near the top of this
            // method.
            ProjectileTextures.LoadTextures(projectilesAndTheirTextures);

            // Turret images, including a damaged laser turret variant, then effect, credits and
            // lobby textures, all cached only.
            Texture2D _beamTurret = content.Load<Texture2D>("Images/turretbeam");
            Texture2D _laserTurret = content.Load<Texture2D>("Images/turretlaser");
            Texture2D _seekerTurret = content.Load<Texture2D>("Images/turretseeker");
            Texture2D _shipTurretRocketLauncher = content.Load<Texture2D>("Images/turretRocketLauncher");
            Texture2D _shipTurretSeekerMissile = content.Load<Texture2D>("Images/turretSeekerMissile");
            Texture2D _laserTurretDamaged = content.Load<Texture2D>("Images/turretlaserdamaged");

            Texture2D _whiteFire = content.Load<Texture2D>("Images/whiteFire");

            Texture2D _creditsTexture = content.Load<Texture2D>("Images/credits"); 

            Texture2D _lobbyBackground = content.Load<Texture2D>("Images/lobbyBackground");
            Texture2D _lobbyFrame = content.Load<Texture2D>("Images/lobbyFrame");

            // Sounds go through the screen manager's AudioManager, not through the local content
            // variable.
            AudioManager audio = ScreenManager.AudioManager;

            // The first argument is the key other code plays the sound by, and the second is the
            // asset path. The key is usually the file name, but not always: "Cockpit Alarm" plays
            // the Alarm3 file, and "TurnOn", "BeepOn" and "Rail" differ from their file names in
            // case or punctuation. Code that plays a sound must use the key.
            audio.LoadSound("SpitLaser", @"Sound Effects/SpitLaser");
            audio.LoadSound("RocketLaunch", @"Sound Effects/RocketLaunch");
            audio.LoadSound("ExplosionCrack", @"Sound Effects/ExplosionCrack");
            audio.LoadSound("Alarm", @"Sound Effects/Alarm");
            audio.LoadSound("Alarm2", @"Sound Effects/Alarm2");
            audio.LoadSound("CommunicationBeep", @"Sound Effects/CommunicationBeep");
            audio.LoadSound("Afterburner", @"Sound Effects/Afterburner");
            audio.LoadSound("Beam", @"Sound Effects/Beam");
            audio.LoadSound("MenuAccept", @"Sound Effects/MenuAccept");
            audio.LoadSound("MenuError", @"Sound Effects/MenuError");
            audio.LoadSound("MenuChange", @"Sound Effects/MenuChange");
            audio.LoadSound("TabMenuChange", @"Sound Effects/TabMenuChange");
            audio.LoadSound("TurretRepair", @"Sound Effects/TurretRepair");
            audio.LoadSound("PowerUp", @"Sound Effects/PowerUp");
            audio.LoadSound("Seeker", @"Sound Effects/Seeker");
            audio.LoadSound("TurnOn", @"Sound Effects/turnon");
            audio.LoadSound("TurnOff", @"Sound Effects/turnoff");
            audio.LoadSound("BeepOn", @"Sound Effects/beep_on");
            audio.LoadSound("BeepOff", @"Sound Effects/beep_off");
            audio.LoadSound("Burst", @"Sound Effects/burst");
            audio.LoadSound("Repel", @"Sound Effects/repel");
            audio.LoadSound("Chime1", @"Sound Effects/Chime1");
            audio.LoadSound("Chime2", @"Sound Effects/Chime2");
            audio.LoadSound("Rail", @"Sound Effects/rail");
            audio.LoadSound("Cockpit Alarm", @"Sound Effects/Alarm3");
            audio.LoadSound("Slam", @"Sound Effects/Slam");
            audio.LoadSound("Flames", @"Sound Effects/Flames");
            audio.LoadSound("ScreenOn", @"Sound Effects/ScreenOn");


            // AbaddonContent gets the manager only after every load above has run, so any of those
            // assets it loads again comes from the cache.
            AbaddonContent.LoadContent(content);
            // The callback is assigned before Initialize is called, so it is already set while the
            // trigger system initializes and afterwards. A triggered conversation is passed to
            // ScreenManager.AddConversationScreen.
            ScreenManager.TriggerSystem.OnAddConversation = ScreenManager.AddConversationScreen;
            ScreenManager.TriggerSystem.Initialize();        


            // ResetElapsedTime is called last so that the long load above is not counted as
            // elapsed game time, and the next frame does not try to catch up on it.
            base.LoadContent();
            ScreenManager.Game.ResetElapsedTime();
        }
        
        
        /// <summary>
        /// On its first update the screen asks to exit. With a zero TransitionOffTime no fade
        /// follows, so the screen lasts one update once its content is loaded. Any screen that
        /// follows has to be added by other code.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen, bool stillActive)
        {
            ExitScreen();
            // base.Update still runs in the same frame, so the transition handling in GameScreen
            // sees the exit request made just before it.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen, stillActive);
        }
    }
}
