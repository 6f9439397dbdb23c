/*
 * Builds and runs one gameplay world. The constructor copies shared services from the
 * ScreenManager and creates the particle systems, pools, player, base, spawner, HUD and state
 * machines; LoadContent and Dispose then load and unload their content. Each Update settles level
 * start and network packets, then advances the camera, player, docking, stations, spawner,
 * enemies, ships, projectiles, orbs, sprites and debris. After that, ReturnRemovables hands
 * flagged entities back to their pools and UpdateOutcome decides the result. Entities come from
 * the Add factories, which draw on fixed-size pools, and DrawNormal and DrawGlow render them
 * through one camera-based world transform.
 */
using System;
using System.Collections.Generic;
using FunGame.ParticleSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using SharedContent;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FunGame.Tests")]

namespace FunGame
{
    /// <summary>
    /// The gameplay world that GameplayScreen creates: it owns the player, the base, the stations,
    /// the spawner, the pools of ships, projectiles, orbs and effects, and runs them each frame.
    /// The network packets are in Scene.Network.cs.
    /// </summary>
    public partial class Scene : IDisposable
    {
        /// <summary>
        /// These three are static so other classes can reach them without a Scene reference; each
        /// new Scene replaces all three in its constructor.
        /// </summary>
        public static Camera camera;
        public static ContentManager content;
        public static ParticleSystem.ParticleSystem rocketTrailParticles;

        /// <summary>
        /// The one writer is passed both to the LevelManager and to every LocalUpdate call in
        /// Update, so all of them write through the same instance.
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();
        CameraController cameraController;
        Communications communications;
        WarpPostProcessComponent warpComponent;
        /// <summary>
        /// Explosions, shockwaves, muzzle flashes and beam flashes all share these 256 sprites;
        /// when none is free, those factories draw nothing.
        /// </summary>
        Pool<AnimatedSprite> spritePool = new Pool<AnimatedSprite>(256);
        /// <summary>
        /// 252 matches the Enemies pool and the 252 ship ids that AddShip hands out.
        /// </summary>
        Pool<Formation> formationPool = new Pool<Formation>(252);
        /// <summary>
        /// Debris is capped at 64 trails; AddShipExplosion stops throwing debris once the pool is
        /// empty.
        /// </summary>
        Pool<DebrisTrail> debrisPool = new Pool<DebrisTrail>(64);
        /// <summary>
        /// Host status seen on the previous Update, so a change to host can be caught as an edge.
        /// </summary>
        bool wasHost;
        /// <summary>
        /// PlayerDocked as it was on the previous frame; UpdateDocking compares the two to find the
        /// moment of docking or undocking.
        /// </summary>
        bool wasDocked;
        /// <summary>
        /// Scene Time at which the current death was first seen; zero means no death is being
        /// timed.
        /// </summary>
        double diedTime;

        public Game Game;
        public GameTime GameTime;
        public NetworkSession NetworkSession;
        public GameData LocalGameData;
        public PlayerData LocalPlayerData;
        public AudioManager AudioManager;
        public VibrationManager VibrateManager;
        public TriggerSystem TriggerSystem;
        public PlayerIndex ControllingPlayer;

        public Player Player;
        public PlayerBase PlayerBase;
        public FriendlyStation AlliedStation = new FriendlyStation();
        public EnemyStation EnemyStation = new EnemyStation();
        public LevelManager Spawner;
        public AbaddonHud MainHud;
        public ControllerInfoGUI controllerInfoGui;
        public ActiveBackground ActiveBG;
        /// <summary>
        /// Sized to the 256 ids of ShipPool.
        /// </summary>
        public NetworkShips NetworkShips = new NetworkShips(256);
        public Dictionary<byte, PlayerWallet> PlayerWallets = new Dictionary<byte, PlayerWallet>();
        public ParticleSystemList ParticleSystemList = new ParticleSystemList();

        /// <summary>
        /// Each state machine is loaded once in the constructor and given this Scene.
        /// </summary>
        public FSM CapitalShipAttackFSM, FighterShipAttackFSM, FighterShipShockwaveAttackFSM, FormationFSM, StationFSM;

        /// <summary>
        /// AddShip files each ship here by its EntityType, AddSplashDamage picks the opposing list,
        /// and ReturnRemovables takes a returned ship out of both.
        /// </summary>
        public List<Ship> EnemyShips = new List<Ship>();
        public List<Ship> FriendlyShips = new List<Ship>();
        public Pool<Enemy> Enemies = new Pool<Enemy>(252);
        /// <summary>
        /// Ids 0-251 are ships (0 the base, 1 the local player), 252-255 the gates and stations.
        /// </summary>
        public Pool<Ship> ShipPool = new Pool<Ship>(256);
        /// <summary>
        /// Created in the constructor rather than here, after the rocket trail system exists.
        /// </summary>
        public Pool<Projectile> ProjectilePool;
        public Pool<MoneyOrb> OrbPool = new Pool<MoneyOrb>(256);
        /// <summary>
        /// Recounted from zero on every ReturnRemovables pass: the live formations whose leader is
        /// a Small ship.
        /// </summary>
        public int NumFighterFormations;
        public Vector2 gameArea = new Vector2(100000, 100000);

        public ParticleSystem.ParticleSystem AuraParticles, BeamParticles, EnemyBeamParticles, EmpParticles,
            EngineTrailParticles, EnemyEngineTrailParticles, RepairParticles, EnemyRepairParticles,
            SeekerTrailParticles, EnemySeekerTrailParticles, ExposionSparkParticles, FireParticles,
            FireTrailParticles, SmokeParticles, SmokeTrailParticles, WarpInParticles, WarpInParticles2;

        /// <summary>
        /// Seconds of scene time.
        /// </summary>
        public double Time;
        /// <summary>
        /// Fixed once by UpdateOutcome, from Time at the moment a result is reached.
        /// </summary>
        public TimeSpan EndTime;
        public bool GameInProgress;
        /// <summary>
        /// UpdateDocking acts on changes of this flag, not on its value alone.
        /// </summary>
        public bool PlayerDocked;
        public bool PlayerDied;
        public bool FirstDock;
        /// <summary>
        /// Once either of these is true, UpdateOutcome does nothing more.
        /// </summary>
        public bool PlayerFail;
        public bool PlayerSuccess;
        /// <summary>
        /// In TotalGameTime seconds, not scene time.
        /// </summary>
        public double LastUndockTime;
        /// <summary>
        /// Scene Time at which this machine last became host during the session.
        /// </summary>
        public double HostTransferTime;

        /// <summary>
        /// wasHost is seeded from the session so that a machine that starts as host does not count
        /// as a transfer on its first Update.
        /// </summary>
        public Scene(ContentManager content, NetworkSession networkSession, ScreenManager screenManager)
        {
            Scene.content = content;
            camera = new Camera();
            NetworkSession = networkSession;
            Game = screenManager.Game;
            LocalGameData = screenManager.LocalGameData;
            LocalPlayerData = screenManager.LocalPlayerData;
            AudioManager = screenManager.AudioManager;
            VibrateManager = screenManager.VibrationManager;
            TriggerSystem = screenManager.TriggerSystem;
            wasHost = networkSession != null && networkSession.IsHost;

            // Projectiles read the rocket trail in a field initialiser, so it comes before their pool.
            rocketTrailParticles = new RocketTrailParticleSystem(Game, content);
            // Every particle system joins one list, so LoadContent, Update, Draw and Dispose each
            // reach them all with a single call.
            ParticleSystemList.Add(rocketTrailParticles);
            ParticleSystemList.Add(AuraParticles = new AuraParticleSystem(Game, content));
            ParticleSystemList.Add(BeamParticles = new BeamParticleSystem(Game, content));
            ParticleSystemList.Add(EnemyBeamParticles = new EnemyBeamParticleSystem(Game, content));
            ParticleSystemList.Add(EmpParticles = new EmpParticleSystem(Game, content));
            ParticleSystemList.Add(EngineTrailParticles = new EngineTrailParticleSystem(Game, content));
            ParticleSystemList.Add(EnemyEngineTrailParticles = new EnemyEngineTrailParticleSystem(Game, content));
            ParticleSystemList.Add(RepairParticles = new RepairParticleSystem(Game, content));
            ParticleSystemList.Add(EnemyRepairParticles = new EnemyRepairParticleSystem(Game, content));
            ParticleSystemList.Add(SeekerTrailParticles = new SeekerTrailParticleSystem(Game, content));
            ParticleSystemList.Add(EnemySeekerTrailParticles = new EnemySeekerTrailParticleSystem(Game, content));
            ParticleSystemList.Add(ExposionSparkParticles = new ExplosionSparkParticleSystem(Game, content));
            ParticleSystemList.Add(FireParticles = new FireParticleSystem(Game, content));
            ParticleSystemList.Add(FireTrailParticles = new FireTrailParticleSystem(Game, content));
            ParticleSystemList.Add(SmokeParticles = new SmokeParticleSystem(Game, content));
            ParticleSystemList.Add(SmokeTrailParticles = new SmokeTrailParticleSystem(Game, content));
            ParticleSystemList.Add(WarpInParticles = new WarpInParticleSystem(Game, content));
            ParticleSystemList.Add(WarpInParticles2 = new WarpIn2ParticleSystem(Game, content));
            // 512 projectiles at most; AddProjectile returns null beyond that.
            ProjectilePool = new Pool<Projectile>(512);

            // Each of these takes this Scene, so they are built after the pools and particle
            // systems above.
            Player = new Player(this);
            PlayerBase = new PlayerBase(this);
            Spawner = new LevelManager(this, packetWriter);
            MainHud = new AbaddonHud(this);
            communications = new Communications(LocalPlayerData, LocalGameData);
            controllerInfoGui = new ControllerInfoGUI(LocalPlayerData);
            cameraController = new CameraController(camera);
            ActiveBG = new ActiveBackground(Vector2.Zero);
            warpComponent = new WarpPostProcessComponent(Game);

            CapitalShipAttackFSM = FSMHelper.LoadCapitalShipAttackFSM(this);
            FighterShipAttackFSM = FSMHelper.LoadFighterShipAttackFSM(this);
            FighterShipShockwaveAttackFSM = FSMHelper.LoadFighterShipShockwaveAttackFSM(this);
            FormationFSM = FSMHelper.LoadFormationFSM(this);
            StationFSM = FSMHelper.LoadStationFSM(this);
        }

        /// <summary>
        /// Loads the content of the parts the constructor only created.
        /// </summary>
        public void LoadContent()
        {
            ActiveBG.LoadContent(content, this);
            Spawner.LoadContent(content);
            MainHud.LoadContent(content);
            communications.LoadContent(content);
            ParticleSystemList.LoadContent();
            warpComponent.LoadContent();
        }

        /// <summary>
        /// Unloads only the particle list and the warp component; nothing else the Scene holds is
        /// unloaded here.
        /// </summary>
        public void Dispose()
        {
            ParticleSystemList.UnloadContent();
            warpComponent.UnloadContent();
        }

        #region Factories
        /// <summary>
        /// Claims the ship at a chosen pool id, stamps PoolID, initializes it, and files it in the
        /// friendly or enemy list; any other EntityType goes in neither list.
        /// </summary>
        public Ship AddShip(Vector2 position, EntityType type, NetworkEntityType netType, int poolId, bool warpIn)
        {
            Ship ship = ShipPool.Get(poolId).Item;
            ship.PoolID = poolId;
            ship.Initialize(position, this, type, warpIn, netType);
            if (type == EntityType.PLAYER_TYPE)
                FriendlyShips.Add(ship);
            else if (type == EntityType.ENEMY_TYPE)
                EnemyShips.Add(ship);
            return ship;
        }

        /// <summary>
        /// Takes the first inactive id from 0 to 251, so ids 252-255 are never handed out here;
        /// with ids 0 to 4 active, the new ship gets id 5. Returns null when all 252 are in use.
        /// </summary>
        public Ship AddShip(Vector2 position, EntityType type, NetworkEntityType netType, bool warpIn)
        {
            for (int i = 0; i < 252; i++)
                if (!ShipPool.IsNodeActive(ShipPool.NodeArray[i]))
                    return AddShip(position, type, netType, i, warpIn);
            return null;
        }

        public Ship GetShip(int poolId)
        {
            // Reads the node directly without checking that it is active, so the caller must pass
            // an id that is in use.
            return ShipPool.NodeArray[poolId].Item;
        }

        /// <summary>
        /// "Local": spawned on this machine, not from a formation packet.
        /// </summary>
        public Enemy AddEnemyLocal(Vector2 position, ShipType shipType, Target target, Formation formation, bool isLeader, bool warpIn)
        {
            // The enemy and its ship come from two separate pools; the enemy holds the ship
            // through enemy.Ship.
            Enemy enemy = Enemies.Get().Item;
            // The ship takes the first free id, like any other ship added without an id.
            Ship ship = AddShip(position, EntityType.ENEMY_TYPE, NetworkEntityType.EnemyType, warpIn);
            ship.LoadContent(ShipHelper.GetShipString(shipType));
            enemy.Ship = ship;
            enemy.Formation = formation;
            // Initialize runs after Ship and Formation are set, so it can use both.
            enemy.Initialize(this);
            // The enemy joins its formation's squadron; only a leader is also stored as Leader.
            formation.Squadron.Add(enemy);
            if (isLeader)
                formation.Leader = enemy;
            // A reused enemy must not keep its last life's target, or its state would not reset.
            enemy.CurrentTarget = new Target();
            enemy.ChangeTarget(target.Ship, target.TargetType);
            // Only the host registers the ship and enemy with NetworkShips; offline or on a client
            // this step is skipped.
            if (NetworkSession != null && NetworkSession.IsHost)
            {
                NetworkShips.HostAddNPCShip(ship);
                NetworkShips.AddEnemy(enemy, ship.NetworkID);
            }
            return enemy;
        }

        /// <summary>
        /// Formations come from their own pool of 252, and Initialize readies a reused one.
        /// </summary>
        public Formation AddFormation()
        {
            Formation formation = formationPool.Get().Item;
            formation.Initialize();
            return formation;
        }

        /// <summary>
        /// Returns null when the pool is empty.
        /// </summary>
        public Projectile AddProjectile(EntityType ownerType, NetworkEntityType netType, int ownerPoolId, int ownerNetworkId, int weaponIndex, WeaponAttributes attributes)
        {
            Pool<Projectile>.Node node = ProjectilePool.Get();
            if (node == null)
                return null;
            // The Scene is passed twice, as two separate arguments of Initialize.
            node.Item.Initialize(ownerType, netType, ownerPoolId, ownerNetworkId, weaponIndex, this, attributes, this);
            return node.Item;
        }

        /// <summary>
        /// Money orbs, power orbs, energy walls and gravity wells all share OrbPool; the Initialize
        /// call chosen by each factory decides what the orb becomes.
        /// </summary>
        public MoneyOrb AddMoneyOrb(int cash)
        {
            MoneyOrb orb = OrbPool.Get().Item;
            orb.InitializeMoneyOrb(cash, this);
            return orb;
        }

        public MoneyOrb AddPowerOrb(PowerOrbTypes type, PowerOrbLevels level)
        {
            MoneyOrb orb = OrbPool.Get().Item;
            orb.InitializePowerOrb(type, level, this);
            return orb;
        }

        public MoneyOrb AddEnergyWall(float energy, float length, EntityType ownerType, NetworkEntityType ownerNetType, int ownerNetId)
        {
            MoneyOrb orb = OrbPool.Get().Item;
            orb.InitializeEnergyWall(energy, length, this, ownerType, ownerNetType, ownerNetId);
            return orb;
        }

        public MoneyOrb AddGravWell(float energy, float radius, EntityType ownerType, NetworkEntityType ownerNetType, int ownerNetId)
        {
            MoneyOrb orb = OrbPool.Get().Item;
            orb.InitializeGravityWell(energy, radius, this, ownerType, ownerNetType, ownerNetId);
            return orb;
        }

        public void AddShockwave(Vector2 position, float radius, float damage, EntityType ownerType, NetworkEntityType netType, int ownerNetId, Color color, bool spriteType, bool hasEmpEffect)
        {
            // With no free sprite the shockwave is dropped, and any damage it carried is dropped
            // with it.
            Pool<AnimatedSprite>.Node node = spritePool.Get();
            if (node != null)
                node.Item.InitializeShockwave(position, radius, this, damage, ownerType, netType, ownerNetId, color, spriteType, hasEmpEffect);
        }

        public void AddShockwave(Vector2 position, float radius, EntityType ownerType, Color color, bool spriteType, bool hasEmpEffect)
        {
            // No damage, no owner network id (-1) and a DontCare network type, with the sprite
            // type and EMP flag passed through.
            AddShockwave(position, radius, 0, ownerType, NetworkEntityType.DontCare, -1, color, spriteType, hasEmpEffect);
        }

        public void AddShockwave(Vector2 position, float radius, EntityType ownerType, Color color)
        {
            // As above, with sprite type true and no EMP effect.
            AddShockwave(position, radius, 0, ownerType, NetworkEntityType.DontCare, -1, color, true, false);
        }

        /// <summary>
        /// A single ship's death (finale false) also throws debris trailing fire and smoke, more
        /// for a bigger size; the repeated finale blasts of a base or station are the sprite alone.
        /// </summary>
        public void AddShipExplosion(Vector2 position, float radius, float damage, EntityType ownerType, Color color, float size, bool finale)
        {
            // The blast sprite is skipped if the sprite pool is full, while damage and debris
            // still follow.
            Pool<AnimatedSprite>.Node node = spritePool.Get();
            if (node != null)
                node.Item.InitializeExplosion(position, radius, color, this);
            // Any damage goes through AddSplashDamage as a Bomb with no owner id; that call adds
            // its own explosion sprite, so a damaging blast draws two.
            if (damage > 0)
                AddSplashDamage(position, radius, damage, ownerType, NetworkEntityType.DontCare, -1, color, ProjectileType.Bomb, false);
            if (finale)
                return;
            // The count is clamped before the cast: size 1000 gives 5 trails, size 100 gives 0.5,
            // raised to 2, and size 5000 gives 25, cut to 12. Each trail is given five times the
            // blast radius.
            for (int i = (int)MathHelper.Clamp(size / 200, 2, 12); i > 0; i--)
            {
                Pool<DebrisTrail>.Node debris = debrisPool.Get();
                if (debris == null)
                    break;
                debris.Item.Initialize(SmokeParticles, FireParticles, position, radius * 5);
            }
            // Radius 300 gives 30 sparks, radius 20 gives 2, raised to 4, and radius 1000 gives
            // 100, cut to 40.
            ExposionSparkParticles.AddParticles(new Vector3(position, 0), Vector3.Zero, (int)MathHelper.Clamp(radius / 10, 4, 40));
        }

        public void AddMuzzleFlash(Vector2 position, float scale, Weapon weapon, Color color)
        {
            Pool<AnimatedSprite>.Node node = spritePool.Get();
            if (node != null)
                node.Item.InitializeMuzzleFlash(position, scale, weapon, color, this);
        }

        public AnimatedSprite AddBeamFlash(Vector2 position, float scale, Weapon weapon, Color color)
        {
            Pool<AnimatedSprite>.Node node = spritePool.Get();
            if (node == null)
                return null;
            node.Item.InitializeBeamFlash(position, scale, weapon, color, this);
            return node.Item;
        }

        /// <summary>
        /// Damages every opposing ship whose hull reaches into the radius.
        /// </summary>
        public void AddSplashDamage(Vector2 position, float radius, float damage, EntityType ownerType, NetworkEntityType netType, int ownerNetId, Color color, ProjectileType projectileType, bool hasEmpEffect)
        {
            // A player-owned blast hits enemy ships; a blast with any other owner type hits
            // friendly ships.
            List<Ship> targets = ownerType == EntityType.PLAYER_TYPE ? EnemyShips : FriendlyShips;
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                Ship ship = targets[i];
                // A ship is hit when its centre lies within radius plus its collision radius:
                // radius 100 and CollisionRadius 50 reach centres closer than 150. Removable and
                // warping ships are passed over.
                if (!ship.Removable && !ship.IsWarping && Vector2.Distance(ship.K.position, position) < radius + ship.Attributes.CollisionRadius)
                    ship.ProcessCollision(damage, DamageType.Normal, projectileType, netType, ownerNetId, hasEmpEffect, false);
            }
            // The explosion sprite is added even when no ship was hit, as long as a sprite is
            // free.
            Pool<AnimatedSprite>.Node node = spritePool.Get();
            if (node != null)
                node.Item.InitializeExplosion(position, radius, color, this);
        }

        public void AddCollisionParticles(Vector2 position, Vector2 velocity, ProjectileType projectileType, EntityType ownerType, bool targetInvulnerable)
        {
            Vector3 pos = new Vector3(position, 0);
            // Particles fly back against the hit at a fifth of its speed: an incoming velocity of
            // (100, 0) gives (-20, 0, 0).
            Vector3 vel = new Vector3(velocity, 0) * -0.2f;
            // An invulnerable target shows 2 aura particles instead of 3 sparks; rockets and bombs
            // add 2 fire particles in either case.
            if (targetInvulnerable)
                AuraParticles.AddParticles(pos, vel, 2);
            else
                ExposionSparkParticles.AddParticles(pos, vel, 3);
            if (projectileType == ProjectileType.Rocket || projectileType == ProjectileType.Bomb)
                FireParticles.AddParticles(pos, vel, 2);
        }

        /// <summary>
        /// sizeClass (the ship's size type + 1) scales the burst of warp particles.
        /// </summary>
        public void AddWarpBubble(Vector2 position, float radius, int sizeClass)
        {
            // A sizeClass of 3 gives 12 warp particles.
            warpComponent.AddWarpBubble(position, radius, camera);
            WarpInParticles.AddParticles(new Vector3(position, 0), Vector3.Zero, sizeClass * 4);
        }

        public void AddShockBubble(Vector2 position, float radius)
        {
            warpComponent.AddShockBubble(position, radius, camera);
        }

        /// <summary>
        /// Raises a base turret one level. Only a local repair is paid for here; a remote gamer
        /// paid the cost on their own machine.
        /// </summary>
        public void UpgradeTurret(int turretIndex, Ship repairer, bool local, int cost = 0)
        {
            TurretInfo[] info = LocalGameData.AbaddonTurretInfo;
            // A turret already at the highest level returns at once, and nothing is charged.
            if (info[turretIndex].RepairLevel >= LocalGameData.MaxTurretLevel())
                return;
            if (local)
                LocalPlayerData.CurrentCash -= GameData.AbaddonTurretPrices[info[turretIndex].RepairLevel];
            info[turretIndex].RepairLevel++;
            Ship abaddon = PlayerBase.Ship;
            Weapon turret = abaddon.Turrets[turretIndex];
            // The turret is re-created for the new level; its positional offset is then copied
            // back from the base's TurretOffsets.
            turret.Initialize(abaddon, this, turretIndex);
            turret.LoadContent(GameData.AbaddonTurretFileStrings[info[turretIndex].RepairLevel]);
            turret.Attributes.PositionalOffset = abaddon.Attributes.TurretOffsets[turretIndex];
            // 100 repair particles burst from the turret in random directions at speeds from 0 to
            // 2000.
            for (int i = 0; i < 100; i++)
                RepairParticles.AddParticle(new Vector3(turret.K.position, 0), new Vector3(RandomMath.RandomDirection() * RandomMath.RandomBetween(0, 2000), 0));
            AudioManager.PlaySound("TurretRepair", 0.5f);
        }
        #endregion

        #region Update
        public void Update(GameTime gameTime)
        {
            GameTime = gameTime;
            // Time sums frame seconds, while the spawner gets whole milliseconds: a 16.67 ms frame
            // passes 16.
            Time += gameTime.ElapsedGameTime.TotalSeconds;
            int elapsed = (int)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The level angle is known only once GameplayScreen has finished waiting.
            if (!Spawner.Initialized)
            {
                // wasDocked is synced with PlayerDocked, so the docking state at level start does
                // not look like a dock or undock on the next UpdateDocking.
                Spawner.InitialSpawn(NetworkSession, LocalGameData.CurrentLevelAngle);
                wasDocked = PlayerDocked;
            }
            if (NetworkSession != null)
            {
                // Packets are read before anything moves, so this frame's updates see remote
                // changes.
                ReceivePackets();
                // Gaining the host role since the previous frame stamps HostTransferTime with the
                // current scene Time.
                if (NetworkSession.IsHost && !wasHost)
                    HostTransferTime = Time;
                wasHost = NetworkSession.IsHost;
            }

            // The camera moves before the player, and UpdateDocking follows Player.Update so a
            // dock or relaunch takes effect on that frame.
            camera.Update(gameTime);
            cameraController.Update(gameTime, this);
            Player.Update(gameTime);
            UpdateDocking(gameTime);

            PlayerBase.Update(gameTime);
            if (AlliedStation.Created)
                AlliedStation.Update(gameTime);
            if (EnemyStation.IsCreated)
                EnemyStation.Update(gameTime);

            Spawner.Update(elapsed, communications, NetworkSession);
            Spawner.SpawnCarrierFormation();

            // Enemies that are flagged, or whose ship is flagged, are skipped here and freed by
            // ReturnRemovables later in this frame.
            foreach (Enemy enemy in Enemies)
                if (!enemy.Removable && !enemy.Ship.Removable)
                    enemy.Update(gameTime);

            // The whole node array is walked, inactive nodes included, so activity is tested for
            // each one. Only remote players run RemoteUpdate; every other active ship runs
            // LocalUpdate with the shared writer.
            foreach (Pool<Ship>.Node node in ShipPool.NodeArray)
            {
                Ship ship = node.Item;
                if (!ShipPool.IsNodeActive(node) || ship.Removable)
                    continue;
                if (ship.NetType == NetworkEntityType.RemotePlayerType)
                    ship.RemoteUpdate(gameTime, NetworkSession, true);
                else
                    ship.LocalUpdate(gameTime, packetWriter, NetworkSession);
            }

            // Every projectile moves before any collision is tested, so all hits are judged on
            // positions from the same frame.
            foreach (Projectile projectile in ProjectilePool)
                projectile.Update(gameTime, this);
            foreach (Projectile projectile in ProjectilePool)
            {
                projectile.UpdateNonBeamCollision(this);
                projectile.UpdateBeamCollision(this);
            }
            foreach (MoneyOrb orb in OrbPool)
                orb.Update(gameTime, this);
            foreach (AnimatedSprite sprite in spritePool)
                sprite.Update(gameTime);
            // A debris trail whose Update returns false goes back to its pool here, not in
            // ReturnRemovables.
            foreach (Pool<DebrisTrail>.Node node in debrisPool.NodeArray)
                if (debrisPool.IsNodeActive(node) && !node.Item.Update(gameTime))
                    debrisPool.Return(node);

            // Flagged entities are freed after every update and before drawing, so nothing removed
            // this frame is drawn.
            ReturnRemovables();

            // The particle camera, built as DockingScreen builds it while it stands in for the Scene.
            Matrix projection = Matrix.CreateOrthographic(ScreenManager.centerOfScreen.X * ScreenManager.scaleTo720p.X * 2 / camera.zoom,
                ScreenManager.centerOfScreen.Y * ScreenManager.scaleTo720p.Y * 2 / camera.zoom, -100000, 100000);
            // The view moves the world by minus the camera position, then looks along +z with up
            // pointing down, which keeps x and flips y so particles share the sprites' y-down
            // world.
            Matrix view = Matrix.CreateTranslation(-camera.K.position.X, -camera.K.position.Y, 0) *
                Matrix.CreateLookAt(new Vector3(0, 0, -1), Vector3.Zero, Vector3.Down);
            ParticleSystemList.Update(gameTime, view, projection);
            warpComponent.Update(gameTime);
            ActiveBG.Update(this, gameTime);

            MainHud.Update(gameTime);
            controllerInfoGui.Update(gameTime);
            NotificationSystem.Update(gameTime);
            communications.Update(gameTime);
            TriggerSystem.UpdateTriggers(this);

            // The outcome is judged last, after every entity and trigger has run this frame.
            UpdateOutcome();
        }

        /// <summary>
        /// Docking hides the player's ship; undocking launches it again from the base with the
        /// loadout bought in dock. A dead player goes back to dock after three seconds, or, where the
        /// story allows no docking screen to undock from, flies again from the base.
        /// </summary>
        void UpdateDocking(GameTime gameTime)
        {
            Ship ship = Player.Ship;
            // The death is timed from the first frame it is seen; after more than 3 seconds, and
            // only while the base still stands, the player is revived.
            if (PlayerDied)
            {
                if (diedTime == 0)
                    diedTime = Time;
                if (Time - diedTime > 3 && !PlayerBase.Destroyed)
                {
                    PlayerDied = false;
                    diedTime = 0;
                    // With a docking screen, PlayerDocked turns on and the dead ship is flagged
                    // removable below. Without one, wasDocked is forced true while PlayerDocked
                    // stays false, so the undock branch relaunches the ship on this same frame.
                    if (TriggerSystem.AllowDockingScreen(this))
                        PlayerDocked = true;
                    else
                        wasDocked = true;
                }
            }
            // Docking only flags the ship; it stays in its pool slot, because ReturnRemovables
            // never returns id 1.
            if (PlayerDocked && !wasDocked)
                ship.Removable = true;
            else if (!PlayerDocked && wasDocked)
            {
                // Initialize is given no network id, so the ship's id is saved before it and put
                // back after.
                int networkId = ship.NetworkID;
                ship.Initialize(PlayerBase.Ship.K.position, this, EntityType.PLAYER_TYPE, false, NetworkEntityType.PlayerType);
                ship.NetworkID = networkId;
                // The loadout comes from LocalPlayerData, so anything bought while docked is
                // applied at launch.
                ship.LoadContent(LocalPlayerData);
                ship.IsLocal = true;
                ship.IsNetworked = NetworkSession != null;
                // The ship leaves the base at speed 10 along +y with orientation pi/2.
                ship.K.velocity = new Vector2(0, 10);
                ship.K.orientation = (float)Math.PI / 2;
                LastUndockTime = gameTime.TotalGameTime.TotalSeconds;
            }
            wasDocked = PlayerDocked;
        }

        /// <summary>
        /// Entities flagged removable go back to their pools. The base, the player's ship, the
        /// gates and the enemy station stay with their owners.
        /// </summary>
        internal void ReturnRemovables()
        {
            // Enemies are handled first: an enemy whose ship is flagged is flagged as well, and it
            // leaves its squadron at once, even when its node is kept.
            foreach (Pool<Enemy>.Node node in Enemies.NodeArray)
            {
                Enemy enemy = node.Item;
                if (Enemies.IsNodeActive(node) && (enemy.Removable || enemy.Ship.Removable))
                {
                    enemy.Removable = true;
                    enemy.Formation.Squadron.Remove(enemy);
                    // A dead leader is kept until one of its squadron has taken the lead.
                    if (enemy.Formation.Leader != enemy || enemy.Formation.Squadron.Count == 0)
                        Enemies.Return(node);
                }
            }
            // The counter is reset here, then recounted over the formations that remain.
            NumFighterFormations = 0;
            foreach (Pool<Formation>.Node node in formationPool.NodeArray)
            {
                if (!formationPool.IsNodeActive(node))
                    continue;
                if (node.Item.IsRemovable())
                    formationPool.Return(node);
                else if (node.Item.Leader != null && node.Item.Leader.Ship.Attributes.SizeType == ShipSizeType.Small)
                    NumFighterFormations++;
            }
            // Ids 0 and 1 (base and local player) are skipped, and the loop stops before 252 so
            // the gates and stations are never returned; the enemy station is also kept wherever
            // it sits.
            for (int i = 2; i < 252; i++)
            {
                Pool<Ship>.Node node = ShipPool.NodeArray[i];
                if (ShipPool.IsNodeActive(node) && node.Item.Removable && !node.Item.IsEnemyStation)
                {
                    // The ship is taken out of both lists, since either could hold it.
                    EnemyShips.Remove(node.Item);
                    FriendlyShips.Remove(node.Item);
                    ShipPool.Return(node);
                }
            }
            // Projectiles, orbs and sprites return on their Removable flag alone.
            foreach (Pool<Projectile>.Node node in ProjectilePool.NodeArray)
                if (ProjectilePool.IsNodeActive(node) && node.Item.Removable)
                    ProjectilePool.Return(node);
            foreach (Pool<MoneyOrb>.Node node in OrbPool.NodeArray)
                if (OrbPool.IsNodeActive(node) && node.Item.Removable)
                    OrbPool.Return(node);
            foreach (Pool<AnimatedSprite>.Node node in spritePool.NodeArray)
                if (spritePool.IsNodeActive(node) && node.Item.Removable)
                    spritePool.Return(node);
        }

        /// <summary>
        /// The level is failed when the base is lost, and won when the story script says so, when
        /// the base has warped out at the final gate, when the Assault station falls, or when the
        /// Deathmatch clock runs out. A result waits until the camera has shown what caused it;
        /// EndTime is fixed when it is set.
        /// </summary>
        internal void UpdateOutcome()
        {
            // A result is set only once, and it waits for as long as the camera keeps control from
            // the player.
            if (PlayerFail || PlayerSuccess || !camera.PlayerHasControl)
                return;
            GameMode mode = LocalGameData.GameMode;
            // Failure is tested first, so if the base falls on the same frame a success condition
            // is met, the level is failed.
            if (PlayerBase.Destroyed || TriggerSystem.IsLevelFail(this))
                PlayerFail = true;
            else if (TriggerSystem.IsLevelSuccess(this) || PlayerBase.CompletedWarpOut ||
                (mode == GameMode.Assault && EnemyStation.IsCreated && EnemyStation.IsDestroyed()) ||
                (mode == GameMode.Deathmatch && Time >= 600))
                PlayerSuccess = true;
            // EndTime is taken from scene Time on the single frame a result is set.
            if (PlayerFail || PlayerSuccess)
                EndTime = TimeSpan.FromSeconds(Time);
        }
        #endregion

        #region Draw
        /// <summary>
        /// Scales by the camera zoom, then moves to the centre of the screen: with zoom 0.5 and
        /// centre (640, 360), a drawn point at (100, 0) lands on (690, 360).
        /// </summary>
        Matrix WorldTransform()
        {
            return Matrix.CreateScale(camera.zoom, camera.zoom, 1) *
                Matrix.CreateTranslation(ScreenManager.centerOfScreen.X, ScreenManager.centerOfScreen.Y, 0);
        }

        /// <summary>
        /// Draw order builds the layers: the background in plain screen space, then the world
        /// sprites, then particles, then warp distortion, and the HUD and communications last, on
        /// top.
        /// </summary>
        public void DrawNormal(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Vector2 camPos = camera.K.position;
            spriteBatch.Begin();
            ActiveBG.Draw(camPos, spriteBatch, this);
            spriteBatch.End();

            // BackToFront sorting lets each draw call's layer depth decide overlap among ships,
            // projectiles, orbs and sprites.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, WorldTransform());
            foreach (Ship ship in ShipPool)
                if (!ship.Removable)
                    ship.Draw(spriteBatch, camPos);
            if (EnemyStation.IsCreated)
                EnemyStation.Draw(gameTime, spriteBatch, content);
            foreach (Projectile projectile in ProjectilePool)
                projectile.Draw(spriteBatch, camPos);
            foreach (MoneyOrb orb in OrbPool)
                orb.Draw(spriteBatch, camPos);
            foreach (AnimatedSprite sprite in spritePool)
                sprite.Draw(spriteBatch, camPos);
            spriteBatch.End();

            ParticleSystemList.Draw(gameTime, spriteBatch);
            warpComponent.Draw(gameTime);

            // The story triggers decide whether the base HUD is drawn; communications are drawn
            // either way.
            if (TriggerSystem.DrawAbaddonHud(this))
                MainHud.Draw(gameTime, spriteBatch);
            communications.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Uses the same transform and sort as DrawNormal for the glow pass, without the
        /// background, particles or enemy station, and finishes with the HUD glow.
        /// </summary>
        public void DrawGlow(SpriteBatch spriteBatch)
        {
            Vector2 camPos = camera.K.position;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, WorldTransform());
            foreach (Ship ship in ShipPool)
                if (!ship.Removable)
                    ship.DrawGlow(spriteBatch, camPos);
            foreach (Projectile projectile in ProjectilePool)
                projectile.DrawGlow(spriteBatch, camPos);
            foreach (MoneyOrb orb in OrbPool)
                orb.DrawGlow(spriteBatch, camPos);
            foreach (AnimatedSprite sprite in spritePool)
                sprite.DrawGlow(spriteBatch, camPos);
            spriteBatch.End();
            MainHud.DrawGlow(spriteBatch);
        }
        #endregion
    }
}
