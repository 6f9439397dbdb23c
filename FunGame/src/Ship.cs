/*
 * Models one ship: its motion state, hull stats, pooled weapons, engines and collision boxes, and
 * the network traffic for it. The constructor pre-allocates all the parts. Initialize then resets
 * per-spawn state and sets the owning scene. After that, one of the load methods fills in stats
 * and weapons from content, and these load methods dereference that scene. Each frame, a locally
 * owned ship runs LocalUpdate and sends its state with WritePlayerPacket. A remote ship runs
 * RemoteUpdate and steers toward the latest state that ReadPlayerPacket stored. Hits come in
 * through ProcessCollision. Online, they are queued and sent in batches from Update, which also
 * detects death and calls ExplodeShip.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// A combination of Kinematics, physical appearance, and weaponry.
    /// </summary>
    public class Ship : Entity
    {
        /// <summary>
        /// Each orb's Attributes values are added as fractions to the multipliers in the stat
        /// getters further down. The list starts empty, so a ship that never runs
        /// LoadContent(PlayerData) uses only its base Attributes.
        /// </summary>
        List<PowerOrb> installedPowerOrbs = new List<PowerOrb>(6);
        /// <summary>
        /// These are hits applied locally during an online game that are waiting to be summed and
        /// sent. Adding and removing entries takes a lock on the list itself, so every new access
        /// must take the same lock.
        /// </summary>
        List<BeamDamageStruct> beamDamageCollection = new List<BeamDamageStruct>(); 

        /// <summary>
        /// This is the update count Update waits for between beam-damage sends. The constructor
        /// also uses it as the number of turret slots to create.
        /// </summary>
        const int updatesBetweenBeamPacketSend = 12;
        /// <summary>
        /// This is the default EMP lockout in milliseconds. TakeDamage shortens it by ship size and
        /// for players, and TakeShieldDamage always uses the full value.
        /// </summary>
        const int empDuration = 2500;
        const float repelDistance = 1500f;
        const float maxRepelSpeed = 300f;
        const float repelForce = 750f;
        /// <summary>
        /// This is the world-unit distance within which Update marks a player ship as near a squad
        /// leader.
        /// </summary>
        const float squadLeaderAuraRadius = 5000f;
        /// <summary>
        /// This is how long, in seconds, the repel wave lasts. Repel and Initialize load it into
        /// currentRepelTime.
        /// </summary>
        const double repelTime = .55;
        const float sensorAmplifier = 1.5f; //for zoom.

        Entity target;
        /// <summary>
        /// Most counts, offsets and base stats read in this class come from this object. It must
        /// hold loaded content before Update, Draw or the stat getters run. Each load method
        /// replaces it.
        /// </summary>
        public ShipAttributes Attributes;

        bool isLocal = true;
        /// <summary>
        /// This decides who may apply damage in ProcessCollision and which despawn or death packet
        /// Update sends.
        /// </summary>
        NetworkEntityType netType;

        /// <summary>
        /// This starts at 8 against a threshold of 12, so the first beam-damage send comes 5
        /// updates after construction rather than 13. Initialize does not reset it.
        /// </summary>
        int updatesSinceBeamPacketSend = 8;
        /// <summary>
        /// LocalUpdate sends a state packet when updatesSincePacketSend reaches this value. With
        /// the starting values of 7 and 7, a packet goes out on the first networked update and then
        /// on every 8th.
        /// </summary>
        int updatesBetweenPacketSend = 7;
        int updatesSincePacketSend = 7;
        /// <summary>
        /// RemoteUpdate counts this up and ReadPlayerPacket resets it to 0. The large start value
        /// marks a ship that has not yet received a packet.
        /// </summary>
        int updatesSincePacketRecieved = 9999999;

        /// <summary>
        /// These four lists are filled with fixed-size pools in the constructor. Only the first
        /// NumCollisionRects, NumGuns, NumTurrets and NumEngines entries are ever used.
        /// </summary>
        List<OrientedRectangle> collisionRects;
        List<Weapon> fixedGuns;
        List<Weapon> turrets;
        List<Engine> engines;

        /// <summary>
        /// These three values stay at zero until a load method sets them to their maximums. Update
        /// then recharges shields and energy, and damage lowers shields and armour.
        /// </summary>
        float shields = 0f;
        float energy = 0f;
        float armor = 0f;
        float currentTopSpeed = 0f;

        /// <summary>
        /// This is set by Initialize. Every load method and Update dereference it, so Initialize
        /// must run before them.
        /// </summary>
        Scene parentScene;

        bool isTargeted = false;

        Texture2D invulnTexture2;
        Texture2D invulnTexture1;
        Texture2D shieldTexture;
        Texture2D squadLeaderTexture;
        /// <summary>
        /// This is loaded only for ships whose name contains "Mk", and Draw uses it only under the
        /// same check.
        /// </summary>
        Texture2D playerGlowTexture;
        float squadLeaderRotation = 0.0f;
        bool isInvalid = false;

        ShipType shipType;

        /// <summary>
        /// These are stagger clocks in milliseconds, used by ShootTurrets and ShootGuns. They
        /// advance only while the matching firing flag is set, and Update zeroes each one when its
        /// flag is clear.
        /// </summary>
        int turretTime = 0;
        int gunTime = 0;

        bool turretsFiring = false;
        bool gunsFiring = false;
        /// <summary>
        /// -1 means no network id has been assigned. Initialize puts it back to -1, so a networked
        /// ship needs NetworkID set after each Initialize.
        /// </summary>
        int networkId = -1;
        /// <summary>
        /// This holds the id of the last attacker that ProcessCollision recorded while the ship had
        /// armour. -1 means none was recorded, and Update passes it on in despawn and death
        /// packets.
        /// </summary>
        int lastNetworkIdDamage = -1;
        bool isNetworked = false;
        /// <summary>
        /// The setter of InputOrientation stores this and raises inputOrientationRecieved.
        /// LocalUpdate clears the flag at its start, and WritePlayerPacket sends this angle instead
        /// of K.orientation only while the flag is up.
        /// </summary>
        float inputOrientation;
        bool inputOrientationRecieved = false;

        /// <summary>
        /// Update raises this when it clamps velocity to the speed cap. WritePlayerPacket then
        /// sends zero acceleration for that update.
        /// </summary>
        bool speedHasBeenLimited = false;

        bool afterburner = false;

        /// <summary>
        /// These point at the wall or well this ship last dispensed. They let DispenseEnergyWall
        /// retire the old wall and DispenseGravWell refuse a second well.
        /// </summary>
        MoneyOrb currentEnergyWall = null;
        MoneyOrb currentGravWell = null;

        int currentWarpTime = 0;
        /// <summary>
        /// This is the length of the current warp in milliseconds. Initialize sets 1000 for a
        /// warp-in, and BeginWarpOut sets 3000.
        /// </summary>
        public int warpTime = 1000;
        bool warpIn = false;
        public bool warpOut = false;
        bool warping = false;
        bool cloaked = false;
        /// <summary>
        /// This becomes true only when a warp-out timer finishes in HandleWarping. A warp-in never
        /// sets it.
        /// </summary>
        bool warpedOut = false;
        bool invulnerable = false;
        bool hasEmpAugmentation = false;

        bool isEffectedByEmp = false;

        bool speedBurst = false;
        bool warpBubbleExit = false;

        bool isGravWelled = false;

        bool isNearSquadLeader = false;
        public bool IsEnemyStation = false;
        public bool IsSquadLeader = false;
        /// <summary>
        /// Update adds elapsed seconds to this every update, and TakeDamage and TakeShieldDamage
        /// reset it to 0.
        /// </summary>
        public float TimeSinceLastDamageSeconds = 1e9f;

        /// <summary>
        /// This is the remaining EMP lockout in milliseconds. Update counts it down while
        /// isEffectedByEmp is set.
        /// </summary>
        int currentEmpEffectTime = 0;

        //repel
        bool repelActivated = false;
        /// <summary>
        /// This is the remaining repel time in seconds. Update counts it down while repelActivated
        /// is set.
        /// </summary>
        double currentRepelTime;
        float repelCircle;
        double lastSecond = 0;
        float repelScale = 0f;
        /// <summary>
        /// This is the centre of the repel wave. It is fixed at the ship's position when Repel runs
        /// and does not follow the ship afterwards.
        /// </summary>
        Vector2 repelPosition;

        NetworkEntityType lastNetTypeDamage;

        /// <summary>
        /// This is exposed as DeathAddedToScore. Initialize clears it for each new spawn.
        /// </summary>
        bool scoreAdded = false;

        float invulnScale = 1f;

        public ShipType ShipType
        {
            get { return shipType; }
        }

        public int NetworkID
        {
            get { return networkId; }
            set { networkId = value; }
        }

        public bool DeathAddedToScore
        {
            get { return scoreAdded; }
            set { scoreAdded = value; }
        }

        public NetworkEntityType NetType
        {
            get { return netType; }
            set { netType = value; }
        }

        public bool IsInvalidPoolItem
        {
            get { return isInvalid; }
            set { isInvalid = value; }
        }

        public float InputOrientation
        {
            get { return inputOrientation; }
            // Raising the flag here is what makes WritePlayerPacket prefer this value over the
            // hull's orientation.
            set { inputOrientationRecieved = true; inputOrientation = value; }
        }

        public bool IsLocal
        {
            get { return isLocal; }
            set { isLocal = value; }
        }

        public bool IsWarping
        {
            get { return warping; }
            set { warping = value; }
        }

        public bool WarpedOut
        {
            get { return warpedOut; }
        }

        public bool IsNetworked
        {
            get { return isNetworked; }
            set { isNetworked = value; }
        }

        public int UpdatesSincePacketSend
        {
            get { return updatesSincePacketSend; }
            set { updatesSincePacketSend = value; }
        }

        public int UpdatesBetweenPacketSend
        {
            get { return updatesBetweenPacketSend; }
            set { updatesBetweenPacketSend = value; }
        }

        public bool TurretsFiring
        {
            get { return turretsFiring; }
            set { turretsFiring = value; }
        }

        public bool IsGravWelled
        {
            get { return isGravWelled; }
            set { isGravWelled = value; }
        }

        public bool Cloaked
        {
            get { return cloaked; }
            set { cloaked = value; }
        }

        public bool IsInvulnerable
        {
            get { return invulnerable; }
            set { invulnerable = value; }
        }

        public bool Disabled
        {
            get { return isEffectedByEmp; }
            set { isEffectedByEmp = value; }
        }
        
        public bool HasEmpWeapons
        {
            get { return hasEmpAugmentation; }
            set { hasEmpAugmentation = value; }
        }

        public bool Afterburner
        {
            get { return afterburner; }
            set { afterburner = value; }
        }

        public bool ZoomedIn
        {
            get;
            set;
        }

        public bool IsNearSquadLeader
        {
            get { return isNearSquadLeader; }
        }

        public bool FixedGunsFiring
        {
            get { return gunsFiring; }
            set { gunsFiring = value; }
        }

        public Vector2 Position
        {
            set
            {
                // Fixed guns and collision rectangles are not moved here. Update places the
                // collision rectangles from K.position on its next run.
                K.position = value;

                // Turret positions follow the hull using the unrotated offset times scale.
                for (int i = 0; i < Attributes.NumTurrets; i++)
                {
                    turrets[i].K.position = value + turrets[i].Attributes.PositionalOffset * Attributes.Scale;
                }
            }
        }

        /// <summary>
        /// This holds the rolling average of the ages of the last 100 packets received.
        /// ApplyPrediction subtracts it to cancel the constant clock gap between machines.
        /// </summary>
        RollingAverage clockDelta = new RollingAverage(100);
        /// <summary>
        /// This is the remote ship's last reported state. ApplyPrediction extrapolates it forward,
        /// and ArriveToPacketPosition steers the real kinematics toward it.
        /// </summary>
        Kinematics latestState = new Kinematics();

        public List<Weapon> FixedGuns
        {
            get { return fixedGuns; }
            set { fixedGuns = value; }
        }

        public Ship()
            : base()
        {
            // Remote ships integrate K against this steering in RemoteUpdate. An EMP zeroes its
            // linear part in Update.
            this.CurrentSteering = new StaticSteering();
            Attributes = new ShipAttributes();

            // The turret list is sized using updatesBetweenBeamPacketSend, which is 12. That
            // number also caps how many turrets a ship can have. The guns (4), engines (6) and
            // collision rects (8) are pre-allocated to match; NumTurrets, NumGuns and the rest
            // must stay within these counts.
            turrets = new List<Weapon>(updatesBetweenBeamPacketSend);
            fixedGuns = new List<Weapon>(4);
            engines = new List<Engine>(6);
            collisionRects = new List<OrientedRectangle>(8);

            // Every slot gets a fresh weapon or engine object here, so the load methods and
            // Initialize can index any slot up to the pool size without null checks.
            for (int i = 0; i < updatesBetweenBeamPacketSend; i++)
            {
                Weapon w = new Weapon();
                turrets.Add(w);
            }

            for (int i = 0; i < 4; i++)
            {
                Weapon w = new Weapon();
                fixedGuns.Add(w);
            }

            for (int i = 0; i < 6; i++)
            {
                Engine e = new Engine();
                engines.Add(e);
            }

            for (int i = 0; i < 8; i++)
            {
                OrientedRectangle o = new OrientedRectangle();
                collisionRects.Add(o);
            }

            glowAmount = 0f;
        }

        /// <summary>
        /// Resets the ship's state so it can be placed in the scene.
        /// </summary>
        /// <param name="position">Position for the ship</param>
        public void Initialize(Vector2 position, Scene _scene, EntityType _type, bool _warpIn, NetworkEntityType netType)
        {
            // Shields, armour, energy and weapon content are not touched here. The load method
            // called next sets them.
            loading = true;

            // The fields set after this call take the values listed here, whatever base.Initialize
            // leaves.
            base.Initialize();

            repelCircle = 0f;
            repelActivated = false;
            repelScale = 0f;
            // The timer is loaded to full even though the repel is off. Repel sets it again when a
            // wave starts.
            currentRepelTime = repelTime;
            parentScene = _scene;
            type = _type;
            this.netType = netType;
            turretTime = 0;
            isTargeted = false;
            turretsFiring = false;
            gunsFiring = false;
            K.position = position;
            currentWarpTime = 0;
            warpIn = _warpIn;
            warpOut = false;
            warpedOut = false;
            warping = false;
            warpTime = 1000;
            warpBubbleExit = false;
            invulnerable = false;
            cloaked = false;
            loading = false;
            isEffectedByEmp = false;
            hasEmpAugmentation = false;
            speedBurst = false;
            afterburner = false;
            currentEmpEffectTime = 0;
            networkId = -1;
            lastNetworkIdDamage = -1;
            scoreAdded = false;
            IsEnemyStation = false;
            isGravWelled = false;
            TimeSinceLastDamageSeconds = 9999999f;
            isNetworked = false;
            isLocal = true;
            isInvalid = false;
            IsSquadLeader = false;
            isNearSquadLeader = false;
            // Resetting to white removes any alpha left by a warp-out fade in HandleWarping.
            color = Color.White;

            lastSecond = 0;

            currentEnergyWall = null;
            // ProcessCollision adds to this list under the same lock, so the clear takes it too.
            lock (beamDamageCollection)
            {
                beamDamageCollection.Clear();
            }

            // Every pooled slot is stopped, including ones beyond NumGuns and NumTurrets. The
            // weapons' loaded content is kept.
            for (int i = 0; i < fixedGuns.Count; i++)
            {
                fixedGuns[i].IsFiring = false;
            }
            for (int i = 0; i < turrets.Count; i++)
            {
                turrets[i].IsFiring = false;
            }
        }

        /// <summary>
        /// Loads content and sets various other fields from the player attributes
        /// </summary>
        public void LoadContent(PlayerData playerData)
        {
            // The orb list is shared by reference with playerData, so changes on either side show
            // in both.
            Attributes = playerData.CurrentShipAttributes;
            installedPowerOrbs = playerData.InstalledPowerOrbs;

            // scale must be set before PopulateMembersFromAttributes, which sizes the engines and
            // collision rectangles from it.
            scale = Attributes.Scale;

            // The maximums include power-orb bonuses, so the orbs have to be assigned before these
            // lines run.
            shields = MaxShield;
            armor = MaxArmor;
            energy = MaxEnergy;
            // This is the base top speed. The Speed getter adds the orb bonuses and the zoom
            // multiplier on top of it.
            currentTopSpeed = Attributes.Speed;

            // Load turrets
            for (int i = 0; i < Attributes.NumTurrets; i++)
            {
                // Turret i is bound to this ship and scene with its slot index before its content
                // loads. NumTurrets must not exceed the pool size of 12.
                turrets[i].Initialize(this, parentScene, i);
                turrets[i].LoadContent(playerData.TurretAttributes);
                // The offset is written after the weapon's LoadContent, so it lands on whatever
                // Attributes object that call leaves in place.
                turrets[i].Attributes.PositionalOffset = Attributes.TurretOffsets[i];
            }

            // Load guns
            for (int i = 0; i < Attributes.NumGuns; i++)
            {
                fixedGuns[i].Initialize(this, parentScene, i);
                fixedGuns[i].LoadContent(playerData.ForwardGunAttributes);
                fixedGuns[i].Attributes.PositionalOffset = Attributes.GunOffsets[i];
            }

            // This runs after scale is set and before base.LoadContent.
            PopulateMembersFromAttributes();

            // Only ships with "Mk" in their name load a glow texture. Draw relies on the same
            // check before using it.
            if (Attributes.Name.Contains("Mk"))
            {
                playerGlowTexture = Scene.content.Load<Texture2D>(Attributes.FileName + "glow");
            }

            // The sprite file name comes from the player's current ship attributes.
            base.LoadContent(Attributes.FileName);
        }

        public void SetCross(MoneyOrb mo)
        {
            // Storing the orb here means the next DispenseEnergyWall marks it removable before it
            // places a new wall.
            currentEnergyWall = mo;
        }

        /// <summary>
        /// Loads content from attribute data.
        /// </summary>
        public void LoadAbaddonContent()
        {
            // This path always loads the same asset and sets no shipType. It loads turrets but no
            // fixed guns.
            Attributes = Scene.content.Load<ShipAttributes>(@"PlayerCarrier");
            scale = Attributes.Scale;

            // Shields and armour come straight from Attributes here, without the orb bonuses that
            // MaxShield and MaxArmor apply.
            shields = Attributes.MaxShields;
            // This halves the loaded attribute object itself, so the change lasts as long as that
            // content instance does.
            if (parentScene.LocalGameData.GameMode == GameMode.Survival) Attributes.MaxArmor /= 2;
            armor = Attributes.MaxArmor;
            energy = Attributes.MaxEnergy;
            currentTopSpeed = Attributes.Speed;

            for (int i = 0; i < Attributes.NumTurrets; i++)
            {
                turrets[i].Initialize(this, parentScene, i);
                // A turret at repair level 0 gets a blank weapon, unless the trigger system
                // reports damaged turrets.
                if (parentScene.LocalGameData.AbaddonTurretInfo[i].RepairLevel == 0 && !parentScene.TriggerSystem.DamagedTurrets(parentScene))
                {
                    turrets[i].LoadContent(@"Weapons/BlankWeapon");
                }
                else
                {
                    turrets[i].LoadContent(GameData.AbaddonTurretFileStrings[parentScene.LocalGameData.AbaddonTurretInfo[i].RepairLevel]);
                }
                turrets[i].Attributes.PositionalOffset = Attributes.TurretOffsets[i];
            }

            PopulateMembersFromAttributes();

            base.LoadContent(Attributes.FileName);
        }

        /// <summary>
        /// Loads content from attribute data.
        /// </summary>
        /// <param name="fileString"></param>
        public void LoadStationContent(string fileString)
        {
            Attributes = Scene.content.Load<ShipAttributes>(fileString);
            // The ship type is worked out from the file string, not from the loaded attributes.
            shipType = ShipHelper.GetShipType(fileString);

            // Example: in story level 2, a section with 3000 max armour drops to 1980, and a
            // centre piece drops to 990. This happens before the shields, armour and energy below
            // are filled, so the ship starts at the reduced values.
            if(parentScene.LocalGameData.CurrentLevel == 2 && parentScene.LocalGameData.GameMode == GameMode.Story) 
            {
                if(Attributes.Name.Contains("Center"))
                {
                    // These scale the shared loaded attributes in place, so each call compounds on
                    // the previous values.
                    Attributes.MaxArmor *= .33f;
                    Attributes.MaxShields *= .33f;
                }
                else
                {
                    Attributes.MaxArmor *= .66f;
                    Attributes.MaxShields *= .66f;
                }
            }

            scale = Attributes.Scale;

            shields = Attributes.MaxShields;
            armor = Attributes.MaxArmor;
            energy = Attributes.MaxEnergy;
            currentTopSpeed = Attributes.Speed;

            // A station whose TurretName is empty loads no turrets at all.
            if (Attributes.TurretName != "")
            {
                for (int i = 0; i < Attributes.NumTurrets; i++)
                {
                    turrets[i].Initialize(this, parentScene, i);
                    // Only turret 0 of a centre station uses Attributes.TurretName. Slot 1 and
                    // slots above 1 get the fixed weapons below.
                    if ((fileString.Contains("Center") && i == 1))
                    {
                        turrets[i].LoadContent(@"Weapons/StationCenterBeamTurret"); // Central enemy station has a special weapon
                    }
                    else if ((fileString.Contains("Center") && i > 1))
                    {
                        turrets[i].LoadContent(@"Weapons/AbaddonRailTurret"); // Central enemy station has a special weapon
                    }
                    else
                        turrets[i].LoadContent(Attributes.TurretName);
                    turrets[i].Attributes.PositionalOffset = Attributes.TurretOffsets[i];
                }
            }

            // A station whose GunName is empty loads no guns.
            if (Attributes.GunName != "")
            {
                for (int i = 0; i < Attributes.NumGuns; i++)
                {
                    fixedGuns[i].Initialize(this, parentScene, i);
                    fixedGuns[i].LoadContent(Attributes.GunName);
                    fixedGuns[i].Attributes.PositionalOffset = Attributes.GunOffsets[i];
                }
            }

            PopulateMembersFromAttributes();

            base.LoadContent(Attributes.FileName);
        }

        public override void LoadContent(string fileString)
        {
            // Load attributes for the ship
            Attributes = Scene.content.Load<ShipAttributes>(fileString);
            // As in LoadStationContent, the ship type comes from the file string.
            shipType = ShipHelper.GetShipType(fileString);

            // Online, enemy armour and shields grow by 0.875 × (players - 1). Every branch above
            // sets 0.875. Example: with 3 players, max armour becomes 1 + 2·0.875 = 2.75 times the
            // base.
            if (type == EntityType.ENEMY_TYPE && parentScene.NetworkSession != null)
            {
                float scaleFactor = 0.5f;

                if (Attributes.SizeType == ShipSizeType.Small)
                    scaleFactor = 0.875f;
                if (Attributes.SizeType == ShipSizeType.Medium)
                    scaleFactor = 0.875f;
                else
                    scaleFactor = 0.875f;

                // This grows the loaded Attributes object in place, the same way the station
                // scaling does. Shields use the same factor on the next line.
                Attributes.MaxArmor += (parentScene.NetworkSession.AllGamers.Count - 1) * scaleFactor  * Attributes.MaxArmor;
                Attributes.MaxShields += (parentScene.NetworkSession.AllGamers.Count - 1) * scaleFactor  * Attributes.MaxShields;
            }

            scale = Attributes.Scale;

            // These read the raw attribute maximums, so a ship loaded this way starts without orb
            // bonuses in its pools.
            shields = Attributes.MaxShields;
            armor = Attributes.MaxArmor;
            energy = Attributes.MaxEnergy;
            currentTopSpeed = Attributes.Speed;

            if (Attributes.TurretName != "")
            {
                // Load turrets
                for (int i = 0; i < Attributes.NumTurrets; i++)
                {
                    turrets[i].Initialize(this, parentScene, i);
                    turrets[i].LoadContent(Attributes.TurretName);
                    turrets[i].Attributes.PositionalOffset = Attributes.TurretOffsets[i];
                }
            }

            if (Attributes.GunName != "")
            {
                // Load guns
                for (int i = 0; i < Attributes.NumGuns; i++)
                {
                    fixedGuns[i].Initialize(this, parentScene, i);
                    fixedGuns[i].LoadContent(Attributes.GunName);
                    fixedGuns[i].Attributes.PositionalOffset = Attributes.GunOffsets[i];
                }
            }

            PopulateMembersFromAttributes();

            base.LoadContent(Attributes.FileName);
        }

        /// <summary>
        /// Fills out information from the ship attributes that cannot be serialized.
        /// Includes setting positional attributes, textures, figures from the enemy count, etc.
        /// </summary>
        private void PopulateMembersFromAttributes()
        {
            // The four overlay textures are fetched from the shared ProjectileTextures cache on
            // every load.
            invulnTexture1 = ProjectileTextures.GetTexture("Images\\invulnerability1");
            invulnTexture2 = ProjectileTextures.GetTexture("Images\\invulnerability2");
            shieldTexture = ProjectileTextures.GetTexture("Images\\shield");
            squadLeaderTexture = ProjectileTextures.GetTexture("Images\\squadLeaderAura");

            for (int i = 0; i < Attributes.NumEngines; i++)
            {
                // Player ships and every other type get different engine flame textures.
                if (type == EntityType.PLAYER_TYPE)
                {
                    engines[i].LoadContent(ProjectileTextures.GetTexture("Images\\engine"));
                }
                else
                {
                    engines[i].LoadContent(ProjectileTextures.GetTexture("Images\\engineEnemy"));
                }
                // The engines sit 0.01 below the hull's layer depth, so they draw behind it.
                // Update writes the same depth every frame.
                engines[i].LayerDepth = layerDepth - 0.01f;

                float engineScale = 3f;
                engines[i].Color = Color.White;
                if (type == EntityType.ENEMY_TYPE)
                {
                    engines[i].Color = Color.White;
                    engineScale = sensorAmplifier;
                }

                // Friendly engines are drawn at a third of the ship's scale, and enemy engines at
                // scale/1.5.
                engines[i].Scale = scale / engineScale;
            }

            for (int i = 0; i < Attributes.NumCollisionRects; i++)
            {
                // These are scaled offsets and sizes relative to the hull. Example: dimensions of
                // (100, 40) at scale 2 become (200, 80). Update later overwrites Position with
                // world coordinates.
                collisionRects[i].Dimensions = new Vector2(Attributes.CollisionRectDimensions[i].X * scale, Attributes.CollisionRectDimensions[i].Y * scale);
                collisionRects[i].Position = new Vector2(Attributes.CollisionRectOffsets[i].X * scale, Attributes.CollisionRectOffsets[i].Y * scale);
            }
        }

        public void ShootGuns(int elapsedTime)
        {
            // Returning early when there are no guns also keeps the ReloadTime / NumGuns division
            // below from dividing by zero.
            if (Attributes.NumGuns == 0)
            {
                return;
            }

            if (isEffectedByEmp)
            {
                // Clearing the flag lets Update reset gunTime, so the stagger starts over once the
                // EMP wears off.
                FixedGunsFiring = false;
                return;
            }

            if (gunsFiring)
            {
                // gunTime is only the stagger clock. Once it passes a gun's offset, Shoot is
                // called on every update while that gun is firing, and any reload pacing is left
                // to Weapon.Shoot.
                gunTime += elapsedTime;
            }

            // Guns fire in turn, each offset by reload/NumGuns. Example: a 400 ms reload with 4
            // guns lets gun i fire once gunTime passes 100·i. Lasers have no offset, so they all
            // fire together.
            int reloadLapse = fixedGuns[0].Attributes.ReloadTime / Attributes.NumGuns;

            if (fixedGuns[0].Attributes.Name.Contains("Laser"))
                reloadLapse = 0;

            for (int i = 0; i < Attributes.NumGuns; i++)
            {
                // A remote ship has no per-gun firing input, so the networked gunsFiring flag
                // fires every gun.
                if (fixedGuns[i].IsFiring || (gunsFiring && !IsLocal))
                {
                    if (gunTime > reloadLapse * i)
                    {
                        // Firing any weapon drops the cloak.
                        cloaked = false;
                        fixedGuns[i].Shoot(parentScene);
                    }
                }
            }
        }

        public void ShootTurrets(int elapsedTime)
        {
            // The early return also keeps the division by NumTurrets below from dividing by zero.
            if (Attributes.NumTurrets == 0)
            {
                return;
            }

            if (isEffectedByEmp)
            {
                turretsFiring = false;
                return;
            }

            if (turretsFiring)
            {
                turretTime += elapsedTime;
            }

            // Example: a 600 ms reload on 3 turrets gives a 200 ms lapse. Turret 0 fires at once,
            // turret 1 after 200 ms and turret 2 after 400 ms of turretTime. Unlike guns, turrets
            // have no laser case, so they are always staggered.
            int reloadLapse = turrets[0].Attributes.ReloadTime / Attributes.NumTurrets;

            for (int i = 0; i < Attributes.NumTurrets; i++)
            {
                Weapon turret = turrets[i];
                // As with the guns, a remote ship fires every turret from the networked
                // turretsFiring flag.
                if (turret.IsFiring || (turretsFiring && !IsLocal))
                {
                    if (turretTime > reloadLapse * i)
                    {
                        cloaked = false;
                        turret.Shoot(parentScene);
                    }
                }
            }
        }

        public void SetTarget(Entity inTarget)
        {
            target = inTarget;
        }

        /// <summary>
        /// Remote ships do not predict here. ReadPlayerPacket has already extrapolated latestState,
        /// and this method only steers toward it, integrates K and then runs the shared Update.
        /// </summary>
        public void RemoteUpdate(GameTime gameTime, NetworkSession networkSession, bool enablePrediction)
        {
            updatesSincePacketRecieved++;

            ArriveToPacketPosition();

            K.Update(CurrentSteering, gameTime);

            Update(gameTime);
        }

        /// <summary>
        /// Updates the ship, and writes the current state to a network packet if necessary.
        /// </summary>
        public void LocalUpdate(GameTime gameTime, PacketWriter packetWriter, NetworkSession networkSession)
        {
            // The flag is cleared before the packet is written below. An orientation set before
            // LocalUpdate is therefore not sent this update.
            inputOrientationRecieved = false;

            // This calls Entity's Update. The call at the end of this method runs this class's
            // override.
            if (!warping)
                base.Update(gameTime);

            if (IsNetworked)
            {
                // This assumes the session has at least one local gamer.
                LocalNetworkGamer gamer = networkSession.LocalGamers[0];
                if (updatesSincePacketSend >= updatesBetweenPacketSend)
                {
                    // A packet is written and sent separately for each remote gamer, each time to
                    // that gamer alone.
                    foreach (NetworkGamer remoteGamer in networkSession.RemoteGamers)
                    {
                        WritePlayerPacket(packetWriter, gameTime);
                        gamer.SendData(packetWriter, SendDataOptions.None, remoteGamer);
                    }
                    updatesSincePacketSend = 0;
                }
                else
                {
                    updatesSincePacketSend++;
                }
            }

            // Update the physics
            Update(gameTime);
        }

        public void BeginWarpOut()
        {
            // The 3000 ms warp fades the ship out. Once HandleWarping finishes it, Update takes
            // the ship out of the network lists and flags it for removal.
            warpOut = true;
            currentWarpTime = 0;
            warping = true;
            warpTime = 3000;
            // This makes the next HandleWarping call spawn the warp bubble once.
            warpBubbleExit = true;
        }

        private void HandleWarping(int elapsedTime, int radius, int size)
        {
            currentWarpTime += elapsedTime;
            bool warpingLast = warping;
            // This is a view radius in world units: 680 screen pixels plus the sprite's on-screen
            // width, divided by zoom. Particles only spawn for ships near the camera.
            float rad = (680 + sprite.Width * scale * Scene.camera.zoom) / Scene.camera.zoom;

            if (warpBubbleExit)
            {
                // The bubble size comes from SizeType + 1, the same 1-based size that Update
                // passes in.
                parentScene.AddWarpBubble(K.position, Attributes.CollisionRadius, (int)Attributes.SizeType + 1);
                // Only heavy ships with a weight of 200000 or more on level 7 fire these three
                // escape triggers, and each fires as the warp-out begins.
                if (Attributes.Weight >= 200000f && parentScene.LocalGameData.CurrentLevel == 7)
                {
                    parentScene.TriggerSystem.AttemptTrigger("Level6_Escape1", parentScene, "", "");
                    parentScene.TriggerSystem.AttemptTrigger("Level6_Escape2", parentScene, "", "");
                    parentScene.TriggerSystem.AttemptTrigger("Level6_Escape3", parentScene, "", "");
                }

                warpBubbleExit = false;
            }

            // Warping ends when the timer runs out, or at once when neither warp-in nor warp-out
            // was asked for. Only a finished warp-out sets warpedOut.
            if (currentWarpTime >= warpTime || (!warpOut && !warpIn))
            {
                warping = false;
                if (warpOut)
                    warpedOut = true;
            }
            else
            {
                warping = true;
            }

            if (warping)
            {
                // Motion is pinned for the whole warp, so the ship appears and disappears in
                // place.
                K.velocity = Vector2.Zero;
                K.acceleration = Vector2.Zero;
                
                if (!warpOut)
                {
                    // While warping in, the ship grows from zero to full size. Example: at 250 of
                    // 1000 ms the scale is a quarter of Attributes.Scale.
                    scale = Attributes.Scale * ((float)currentWarpTime / warpTime);
                }

                // Example: 1500 ms into a 3000 ms warp-out gives opacity 0.5. Only warp-out
                // applies this to the colour. Warp-in shows itself through scale instead.
                float opacity = 1f - (float)currentWarpTime / (float)warpTime;
                opacity = MathHelper.Clamp(opacity, 0f, 1f);

                // Particles stop 50 ms before the end, so the burst on finishing does not overlap
                // them.
                if (Vector2.DistanceSquared(K.position, Scene.camera.K.position) < rad * rad && currentWarpTime < warpTime - 50)
                {
                    // Particle effects
                    for (int i = 0; i < radius; i+=(250/size))
                    {
                        Vector2 dir = AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi));
                        float speed = RandomMath.RandomBetween(0, radius * 1.25f);
                        parentScene.WarpInParticles2.AddParticle(new Vector3(K.position, 0) + new Vector3(dir, 0) * speed,
                                                                new Vector3(dir, 0) * -5 * speed);
                    }
                }
                if (warpOut)
                {
                    color = new Color(1f, 1f, 1f, opacity);
                }
            }
            else
            {
                // This fires only on the single update where warping changes from true to false.
                if (warpingLast != warping)
                {
                    // warpingLast being true here means the warp has just ended, for either
                    // direction.
                    if (warpingLast)
                    {
                        // Began warp in
                        if (Vector2.DistanceSquared(K.position, Scene.camera.K.position) < rad * rad)
                        {
                            // One particle is spawned per unit of collision radius, flying outward
                            // at up to 20 times a random speed.
                            for (int i = 0; i < radius; i++)
                            {
                                Vector2 dir = AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi));
                                float speed = RandomMath.RandomBetween(0, radius);
                                parentScene.WarpInParticles.AddParticle(new Vector3(K.position, 0) + new Vector3(dir, 0) * speed,
                                                                        new Vector3(dir, 0) * 20 * speed);
                            }
                            // Only a finished warp-out adds the shock bubble. A finished warp-in
                            // just ends with the particle burst.
                            if (warpOut) parentScene.AddShockBubble(K.position, radius);
                        }

                        glowAmount = 0f;
                    }
                }
            }
        }

        public float Range()
        {
            // This takes the larger of the Range values in slot 0 of the two pooled lists.
            // RangeAmplifier is not applied here.
            float t = Turrets.Count > 0 ? Turrets[0].Attributes.Range : 0;
            float f = FixedGuns.Count > 0 ? FixedGuns[0].Attributes.Range : 0;

            float range = Math.Max(t, f);
            return range;
        }

        public override void Update(GameTime gameTime)
        {
            // The elapsed time is truncated to whole milliseconds, and every timer in this class
            // runs on that integer.
            int elapsedTime = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // This is cleared every update and raised again below only if velocity is clamped.
            // WritePlayerPacket reads it afterwards.
            speedHasBeenLimited = false;

            // sin and cos are computed once and reused to rotate the engine and
            // collision-rectangle offsets.
            float sin = (float)Math.Sin(K.orientation);
            float cos = (float)Math.Cos(K.orientation);
            int radius = (int)Attributes.CollisionRadius;
            // SizeType is made 1-based here so HandleWarping can divide by it.
            int size = (int)Attributes.SizeType + 1;
            GameMode gameMode = parentScene.LocalGameData.GameMode;

            TimeSinceLastDamageSeconds += elapsedTime / 1000f;

            // Squad leader aura
            if (netType == NetworkEntityType.PlayerType || netType == NetworkEntityType.RemotePlayerType)
            {
                if (parentScene.NetworkSession != null)
                {
                    // A player ship is squad leader only when its network id matches the local
                    // player's LeaderID and the mode is Assault, Survival or Intercept.
                    if (networkId == parentScene.LocalPlayerData.LeaderID &&
                        (gameMode == GameMode.Assault || gameMode == GameMode.Survival || gameMode == GameMode.Intercept))
                    {
                        IsSquadLeader = true;
                    }
                    else
                    {
                        IsSquadLeader = false;
                    }

                    isNearSquadLeader = false;
                    // Every player ship is scanned, including this one, so a leader also counts as
                    // near itself.
                    foreach (KeyValuePair<int, Ship> pair in parentScene.NetworkShips.playerShips)
                    {
                        Ship ship = pair.Value;
                        if (ship.IsSquadLeader && Vector2.Distance(K.position, ship.K.position) <= squadLeaderAuraRadius)
                        {
                            isNearSquadLeader = true;
                        }
                    }
                }
            }

            if (IsNearSquadLeader || IsSquadLeader)
            {
                // The aura particle burst happens once per whole second of scene time. lastSecond
                // is updated below, after the gate check.
                if ((int)parentScene.Time != (int)lastSecond)
                {
                    // The aura burst spawns 200 particles on the ring of the collision radius,
                    // drifting with the ship.
                    for (int i = 0; i < 200; i++)
                    {
                        Vector2 offset = RandomMath.RandomDirection() * Attributes.CollisionRadius;
                        parentScene.EnemyRepairParticles.AddParticle(new Vector3(K.position + offset, 0),
                                                                    new Vector3(offset + K.velocity * 10f, 0) * 6f);
                    }
                }
            }

            // A ship named "Gate" sheds 20 particles every update while it is near the camera, on
            // every level except 4.
            if (Attributes.Name == "Gate" && parentScene.LocalGameData.CurrentLevel != 4)
            {
                float gateRad = (690 + sprite.Width * scale * Scene.camera.zoom * .5f) / Scene.camera.zoom;
                if (Vector2.DistanceSquared(K.position, Scene.camera.K.position) < gateRad * gateRad)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        Vector2 offset = RandomMath.RandomDirection() * Attributes.CollisionRadius * RandomMath.RandomBetween(0, 1);
                        parentScene.WarpInParticles2.AddParticle(new Vector3(K.position + offset, 0), Vector3.Zero);
                    }
                }
            }
            // lastSecond is updated after both particle checks, so each whole-second change of
            // scene time is seen exactly once.
            lastSecond = parentScene.Time;

            if (Disabled)
            {
                // An EMP removes thrust but not velocity, so a disabled ship keeps drifting.
                K.acceleration = Vector2.Zero;
                CurrentSteering.linear = Vector2.Zero;

                // Particle count grows with the square of the radius. Example: a radius of 400
                // gives 160000/80000 + 1, which is 3.
                int particleCount = (int)(Attributes.CollisionRadius * Attributes.CollisionRadius / 80000f) + 1;
                for (int i = 0; i < particleCount; i++)
                {
                    Vector2 offset = RandomMath.RandomDirection() * RandomMath.RandomBetween(0, Attributes.CollisionRadius);
                    Vector2 dir = RandomMath.RandomDirection() * RandomMath.RandomBetween(0, Attributes.CollisionRadius);
                    parentScene.EmpParticles.AddParticles(new Vector3(K.position, 0) + new Vector3(offset, 0),
                                                          new Vector3(dir, 0) * 4f, 1);
                }
            }

            // This is measured before HandleWarping runs, and so before any warp zeroes the
            // acceleration.
            bool accelerating = K.acceleration.Length() > 0f;

            // Update engines
            for (int i = 0; i < Attributes.NumEngines; i++)
            {
                // The engine offsets are turned by the ship's orientation and scaled, using the
                // sin and cos computed above.
                Vector2 offset = Attributes.EngineOffsets[i] + new Vector2(-13f, 0f);
                // Example: an engine offset of (23, 0) becomes (10, 0) after the -13 shift. At an
                // orientation of 90° and scale 2 it rotates to (0, 20).
                Vector2 rotatedOffset = new Vector2((offset.X * cos - offset.Y * sin) * scale, (offset.Y * cos + offset.X * sin) * scale);
                engines[i].K.orientation = K.orientation;
                engines[i].K.position = K.position + rotatedOffset;
                engines[i].LayerDepth = layerDepth - 0.01f;
                engines[i].Update(gameTime);

                // Trails are only spawned for engines whose ship is within this camera-relative
                // radius.
                float rad = (690 + sprite.Width * scale * Scene.camera.zoom * .5f) / Scene.camera.zoom;
                if (Vector2.DistanceSquared(K.position, Scene.camera.K.position) < rad * rad)
                {
                    if (accelerating)
                    {
                        if (type == EntityType.PLAYER_TYPE)
                        {
                            // The trail particles move opposite to the ship's acceleration. The
                            // player also gets fire particles while zoomed in.
                            parentScene.EngineTrailParticles.AddParticle(new Vector3(engines[i].K.position, 0), new Vector3(-K.acceleration * 100f, 0));
                            if (ZoomedIn)
                            {
                                parentScene.FireParticles.AddParticles(new Vector3(engines[i].K.position, 0), new Vector3(-K.acceleration * 200f, 0), 6);
                            }
                        }
                        else if (Attributes.Speed > 15f)
                        {
                            // Enemies spawn trails only when their base speed is above 15, so slow
                            // ships leave none.
                            parentScene.EnemyEngineTrailParticles.AddParticle(new Vector3(engines[i].K.position, 0), new Vector3(-K.acceleration * 100f, 0));
                        }
                    }
                }
            }

            // Warping runs after the engines are placed and before firing, so a warp in progress
            // zeroes motion before the speed cap below.
            HandleWarping(elapsedTime, radius, size);

            if (invulnerable)
            {
                glowAmount = .5f;
            }
            else
            {
                glowAmount = 0f;
            }

            // Example: a 1000 ms lockout at 16 ms per update takes 63 updates to reach zero or
            // below. The update after that clears the EMP.
            if (isEffectedByEmp)
            {
                if (currentEmpEffectTime > 0)
                {
                    currentEmpEffectTime -= elapsedTime;
                }
                else
                {
                    currentEmpEffectTime = 0;
                    isEffectedByEmp = false;
                }
            }

            if (speedBurst)
            {
                parentScene.WarpInParticles2.AddParticles(new Vector3(K.position, 0) - new Vector3(K.velocity, 0) * 2f, Vector3.Zero, 2);
                for (int i = 0; i < 20; i++)
                {
                    Vector2 offset = RandomMath.RandomDirection() * Attributes.CollisionRadius;
                    parentScene.AuraParticles.AddParticle(new Vector3(K.position + offset, 0),
                                                          new Vector3(offset + K.velocity * 10f, 0) * 6f);
                }
            }

            // Turrets fire before guns, and both run before the weapons' own Update calls below.
            ShootTurrets(elapsedTime);
            ShootGuns(elapsedTime);

            // The stagger clocks reset when firing stops, so the next volley starts again from gun
            // 0.
            if (!turretsFiring)
            {
                turretTime = 0;
            }
            if (!gunsFiring)
            {
                gunTime = 0;
            }

            // Each weapon in use is updated every frame whether or not it is firing.
            for (int i = 0; i < Attributes.NumGuns; i++)
            {
                fixedGuns[i].Update(gameTime, parentScene);
            }

            for (int i = 0; i < Attributes.NumTurrets; i++)
            {
                turrets[i].Update(gameTime, parentScene);
            }

            // Smoke and fire when heavily damaged
            if (armor < MaxArmor * .5f && !warping)
            {
                Vector3 smokeVelocity = Vector3.Zero;
                // A ship that is nearly still gets smoke blown out behind it, so the smoke does
                // not just pile up in place.
                if (K.velocity.LengthSquared() <= 1f)
                {
                    smokeVelocity = new Vector3(AngleHelper.ToVector(K.orientation) * -600f, 0);
                }

                if (Attributes.CollisionRadius > 200f)
                {
                    Vector2 smokePosition = K.position;
                    // The player base gets extra smoke points at fixed angle and distance offsets
                    // behind the hull. They appear in turn below 50%, 45% and 40% armour, and fire
                    // joins the last one.
                    if (this == parentScene.PlayerBase.Ship)
                    {
                        // The base's central smoke point is jittered by 100 units and pushed 200
                        // units behind the hull.
                        smokePosition = K.position - RandomMath.RandomDirection() * 100f - AngleHelper.ToVector(K.orientation) * 200f;
                        Vector2 smokeOffset1 = AngleHelper.ToVector(K.orientation + 0.28559933214452665) * -1600f;
                        Vector2 smokeOffset2 = AngleHelper.ToVector(K.orientation - 0.7853981633974483) * -1600f;
                        Vector2 smokeOffset3 = AngleHelper.ToVector(K.orientation + 0.6981317007977318) * -1400f;

                        parentScene.SmokeTrailParticles.AddParticle(new Vector3(K.position + smokeOffset1, 0), smokeVelocity);
                        if (armor < MaxArmor * .45f)
                        {
                            parentScene.SmokeTrailParticles.AddParticle(new Vector3(K.position + smokeOffset2, 0), smokeVelocity);
                        }
                        if (armor < MaxArmor * .4f)
                        {
                            parentScene.SmokeTrailParticles.AddParticle(new Vector3(K.position + smokeOffset3, 0), smokeVelocity);
                            parentScene.FireTrailParticles.AddParticle(new Vector3(K.position + smokeOffset3, 0), smokeVelocity);
                        }
                    }

                    // On the player base, the smoke at its centre only starts below 25% armour.
                    if (this != parentScene.PlayerBase.Ship || armor < MaxArmor * .25f)
                    {
                        parentScene.SmokeTrailParticles.AddParticle(new Vector3(smokePosition, 0), smokeVelocity);
                        parentScene.FireTrailParticles.AddParticle(new Vector3(smokePosition, 0), smokeVelocity);
                    }
                }
                else
                {
                    // Ships with a collision radius of 200 or less emit four smoke particles per
                    // update at their centre.
                    for (int i = 0; i < 4; i++)
                    {
                        parentScene.SmokeParticles.AddParticle(new Vector3(K.position, 0), smokeVelocity);
                    }
                }
            }

            // Update collision rectangles
            for (int i = 0; i < Attributes.NumCollisionRects; i++)
            {
                Vector2 offset = Attributes.CollisionRectOffsets[i];
                Vector2 rotatedOffset = new Vector2((offset.X * cos - offset.Y * sin) * scale, (offset.Y * cos + offset.X * sin) * scale);
                collisionRects[i].Position = K.position + rotatedOffset;
            }

            // Recharge
            if (shields < MaxShield)
            {
                shields += ShieldRechargeRate;
            }
            if (shields > MaxShield)
            {
                shields = MaxShield;
            }
            if (energy < MaxEnergy)
            {
                energy += EnergyRechargeRate;
            }
            if (energy > MaxEnergy)
            {
                energy = MaxEnergy;
            }

            if (parentScene.NetworkSession != null)
            {
                // Beam damage goes out at most once every 13 updates, since the counter runs from
                // 0 to 12 before it resets. Hits that arrive in between pile up in
                // beamDamageCollection and are summed.
                if (updatesSinceBeamPacketSend >= updatesBetweenBeamPacketSend)
                {
                    WriteDamagePacketsFromBeamCollection();
                    updatesSinceBeamPacketSend = 0;
                }
                else
                {
                    updatesSinceBeamPacketSend++;
                }
            }

            // Death is checked every update while armour is at or below zero. Nothing here stops
            // this from running more than once before the ship is removed.
            if (armor <= 0f)
            {
                if (parentScene.NetworkSession != null)
                {
                    // The local player's ship announces its own death, naming the last attacker.
                    if (this == parentScene.Player.Ship)
                    {
                        parentScene.WritePlayerDespawnPacket(this, true, lastNetworkIdDamage);
                        if (parentScene.LocalGameData.GameMode == GameMode.Deathmatch)
                        {
                            // Network ids are cast to byte to look up gamers. If no player ever
                            // damaged the ship, the default of -1 becomes 255.
                            NetworkGamer killer = parentScene.NetworkSession.FindGamerById((byte)lastNetworkIdDamage);
                            NetworkGamer victim = parentScene.NetworkSession.FindGamerById((byte)networkId);
                            if (killer != null && victim != null)
                            {
                                // The notification reads "killer > victim", using both gamertags.
                                NotificationSystem.AddNotification(killer.Gamertag + " > " + victim.Gamertag, Vector2.Zero, Color.White, false, false, parentScene.Time);
                            }
                        }
                    }
                    else if (type == EntityType.ENEMY_TYPE || netType == NetworkEntityType.PlayerBaseType)
                    {
                        // Enemies and the player base report their death with the last attacker's
                        // id and type.
                        parentScene.WriteEnemyDeathPacket(this, lastNetworkIdDamage, lastNetTypeDamage);
                    }

                    // A kill is credited when the last damage came from a player. Outside
                    // deathmatch the kill goes to the local gamer's id, and in deathmatch it goes
                    // to id 0.
                    if (lastNetTypeDamage == NetworkEntityType.PlayerType)
                    {
                        if (parentScene.NetworkSession != null && parentScene.LocalGameData.GameMode != GameMode.Deathmatch)
                            parentScene.LocalGameData.MultiplayerScores.AddKill((int)Attributes.ShipValue, (int)parentScene.NetworkSession.LocalGamers[0].Id);
                        else
                            parentScene.LocalGameData.MultiplayerScores.AddKill((int)Attributes.ShipValue, 0);
                    }

                    if (this == parentScene.Player.Ship)
                    {
                        if (parentScene.NetworkSession != null)
                            parentScene.LocalGameData.MultiplayerScores.AddDeath(parentScene.NetworkSession.LocalGamers[0].Id);
                        else
                            parentScene.LocalGameData.MultiplayerScores.AddDeath(0);
                    }
                }

                // A remote player's ship is not exploded here. Its owner decides when it dies,
                // through the despawn packet.
                if (netType != NetworkEntityType.RemotePlayerType)
                {
                    ExplodeShip();
                }
            }

            // Limit the speed
            if (K.velocity.Length() > Speed * (1 + Convert.ToInt32(afterburner)) && isLocal)
            {
                K.velocity.Normalize();
                K.velocity *= Speed * (1 + Convert.ToInt32(afterburner));
                speedHasBeenLimited = true;
            }

            // Push away projectiles caught by the repel wave
            if (repelActivated)
            {
                // The timer keeps ticking below zero, and repel turns off on the update after it
                // goes negative, so the wave lasts a little over repelTime (0.55 s).
                if (currentRepelTime >= 0)
                {
                    currentRepelTime -= elapsedTime / 1000d;
                }
                else
                {
                    repelActivated = false;
                }

                // repelScale eases toward 15 by 4% of the remaining gap each update, so the ring
                // grows fast at first and then slows. The first update gives 0.6 × 241, which is
                // about 145 units.
                repelScale += (15f - repelScale) * .04f;
                float lastRepelCircle = repelCircle;
                repelCircle = repelScale * 241f;
                // The ring's growth over this update becomes the outward speed given to each
                // projectile it catches.
                float repelSpeed = repelCircle - lastRepelCircle;

                // The whole pool array is walked, and inactive nodes are skipped by the check
                // below.
                foreach (Pool<Projectile>.Node node in parentScene.ProjectilePool.NodeArray)
                {
                    if (parentScene.ProjectilePool.IsNodeActive(node))
                    {
                        Projectile projectile = node.Item;
                        // The distance uses where the projectile will be after one more velocity
                        // step, measured from the wave's fixed centre.
                        float dist = Vector2.Distance(projectile.K.position + projectile.K.velocity, repelPosition);
                        // Only projectiles in a band maxRepelSpeed (300) wide just inside the
                        // ring's edge are pushed. A projectile is caught once as the front passes,
                        // not again every frame.
                        if (dist < repelCircle && dist > repelCircle - maxRepelSpeed)
                        {
                            // Only enemy-owned projectiles are pushed. With friendly fire on,
                            // shots between local and remote players are pushed too.
                            if (projectile.ownerType != type ||
                                (parentScene.LocalGameData.FriendlyFire &&
                                (projectile.netType == NetworkEntityType.RemotePlayerType ||
                                (NetType == NetworkEntityType.RemotePlayerType && projectile.netType == NetworkEntityType.PlayerType))))
                            {
                                // The projectile's current thrust strength is kept so that it can
                                // be turned onto the new heading below.
                                float linearSpeed = projectile.CurrentSteering.linear.Length();
                                Vector2 dir = projectile.K.position - repelPosition;
                                dir.Normalize();
                                projectile.Repelled = true;
                                // Example: the first update moves the ring from 0 to about 145, so
                                // caught shots leave at about 145 units per update. The second
                                // update reaches about 283, giving about 139.
                                projectile.K.velocity = dir * repelSpeed;
                                // Mines lose their own thrust, so they just drift. Other
                                // projectiles keep their thrust strength, turned to point along
                                // the new direction.
                                if (projectile.Attributes.ProjectileType != ProjectileType.Bomb)
                                {
                                    projectile.CurrentSteering.linear = projectile.K.velocity;
                                    projectile.CurrentSteering.linear.Normalize();
                                    projectile.CurrentSteering.linear *= linearSpeed;
                                }
                                else
                                {
                                    projectile.CurrentSteering.linear = Vector2.Zero;
                                }
                                // The projectile is turned to face directly away from the wave's
                                // centre.
                                projectile.K.orientation = (float)AngleHelper.GetAngle(dir);
                            }
                        }
                    }
                }
            }

            // Once a warp-out has finished, the ship leaves the network lists, tells others it
            // despawned (without dying, when it is the local player), removes its beams and flags
            // itself for removal.
            if (warpOut && !warping)
            {
                RemoveSelfFromNetworkShips();
                if (parentScene.NetworkSession != null && this == parentScene.Player.Ship)
                {
                    parentScene.WritePlayerDespawnPacket(this, false, lastNetworkIdDamage);
                }
                RemovePossibleBeams();
                removalFlag = true;
            }
        }

        public float Speed
        {
            get 
            {
                // Example: a top speed of 20 with one orb of Range 0.1 gives 20.1. Zoomed in, that
                // becomes 30.15.
                float sump = currentTopSpeed;

                foreach (PowerOrb orb in installedPowerOrbs)
                {
                    sump += orb.Attributes.Range;
                }
                // Zoomed in multiplies speed, thrust and turn rate by 1.5. Speed power orbs add
                // their Range value as a flat bonus on top.
                if (ZoomedIn) sump *= sensorAmplifier;

                return sump;
            }

            // The setter changes only the base value. The orb bonuses and zoom are still applied
            // on read.
            set { currentTopSpeed = value; }
        }

        public float ThrustRatio
        {
            get 
            {
                float tPercent = 1f;

                foreach (PowerOrb orb in installedPowerOrbs)
                {
                    tPercent += orb.Attributes.Thrust;
                }
                if (ZoomedIn) tPercent *= sensorAmplifier;
                // Example: thrust 5000 and weight 1000 with an orb of Thrust 0.2 give 1.2 × 5 = 6,
                // or 9 when zoomed in.
                return tPercent * Attributes.Thrust / Attributes.Weight;
            }
        }

        public float RotationSpeed
        {
            get
            {
                float rPercent = 1f;
                for (int i = 0; i < installedPowerOrbs.Count; i++)
                {
                    rPercent += installedPowerOrbs[i].Attributes.RotationSpeed;
                }
                // Example: a base turn rate of 0.1 with an orb of 0.5 gives 0.15. Zoomed in that
                // would be 0.225, which the clamp below cuts to 0.2.
                float to_return = Attributes.RotationalSpeed * rPercent;
                if (ZoomedIn) to_return *= sensorAmplifier;

                // The turn rate is clamped to [0, 0.2] after all the bonuses.
                to_return = MathHelper.Clamp(to_return, 0f, .2f);
                return to_return;
            }
        }

        public float MaxArmor
        {
            get
            {
                float armorPercent = 1f;
                for (int i = 0; i < installedPowerOrbs.Count; i++)
                {
                    armorPercent += installedPowerOrbs[i].Attributes.MaxArmor;
                }
                // Example: 1000 base armour with two orbs of 0.1 gives 1200. The current armour
                // value is not rescaled when orbs change.
                return Attributes.MaxArmor * armorPercent;
            }
        }

        public float MaxShield
        {
            get
            {
                float shieldPercent = 1f;
                for (int i = 0; i < installedPowerOrbs.Count; i++)
                {
                    shieldPercent += installedPowerOrbs[i].Attributes.MaxShield;
                }
                // Like MaxArmor, this scales the base maximum by 1 plus the sum of the orbs'
                // fractions.
                return Attributes.MaxShields * shieldPercent;
            }
        }

        public float MaxEnergy
        {
            get
            {
                float energyPercent = 1f;
                foreach (PowerOrb orb in installedPowerOrbs)
                {
                    energyPercent += orb.Attributes.MaxEnergy;
                }
                // A squad leader, and any ship within 5000 units of one, gets +25% max energy and
                // +15% energy recharge.
                if (isNearSquadLeader || IsSquadLeader)
                {
                    energyPercent += .25f;
                }
                // Example: 100 base energy with no orbs gives 125 near a squad leader.
                return Attributes.MaxEnergy * energyPercent;
            }
        }

        public float EnergyRechargeRate
        {
            get
            {
                float energyPercent = 1f;
                foreach (PowerOrb orb in installedPowerOrbs)
                {
                    energyPercent += orb.Attributes.EnergyRechargeRate;
                }
                if (isNearSquadLeader || IsSquadLeader)
                {
                    energyPercent += .15f;
                }
                // Like the other getters, this returns a per-update amount that Update adds
                // directly.
                return (Attributes.EnergyRechargeRate * energyPercent);
            }
        }

        public float ShieldRechargeRate
        {
            get
            {
                float shieldRechargePercent = 1f;
                foreach (PowerOrb orb in installedPowerOrbs)
                {
                    shieldRechargePercent += orb.Attributes.ShieldRechargeRate;
                }
                // Online enemies recharge shields faster with more players: by a factor of
                // (players-1)·0.33, or by the full player count for stations or solo play.
                // Example: 3 players give 1 + 2·0.33 = 1.66×.
                if (parentScene != null && parentScene.NetworkSession != null && type == EntityType.ENEMY_TYPE)
                {
                    float mod = .33f;
                    if (IsEnemyStation || parentScene.NetworkSession.AllGamers.Count == 1)
                    {
                        mod = 1;
                    }
                    // Stations and single-player sessions use a modifier of 1. Example: a station
                    // with 3 players recharges 1 + 2·1 = 3 times as fast.
                    return (Attributes.ShieldRechargeRate * shieldRechargePercent) * (1 + (parentScene.NetworkSession.AllGamers.Count - 1) * mod);
                }
                else
                {
                    return (Attributes.ShieldRechargeRate * shieldRechargePercent);
                }
            }
        }
        public float DamageAmplifier
        {
            get
            {
                float damagePercent = 1f;
                foreach (PowerOrb orb in installedPowerOrbs)
                {
                    damagePercent += orb.Attributes.Damage;
                }
                // This returns 1 plus the orbs' Damage fractions, as a multiplier.
                return damagePercent;
            }
        }

        public float RangeAmplifier
        {
            get
            {
                float rangePercent = 1f;
                foreach (PowerOrb orb in installedPowerOrbs)
                {
                    rangePercent += orb.Attributes.Range;
                }
                // This reads the same orb Range field that the Speed getter adds as a flat bonus.
                return rangePercent;
            }
        }

        public bool Targeted
        {
            get { return isTargeted; }
            set { isTargeted = value; }
        }

        public float Shields
        {
            get { return shields; }
            // These setters do not clamp. The callers and Update keep the values within their
            // maximums.
            set { shields = value; }
        }

        public float Armor
        {
            get { return armor; }
            set { armor = value; }
        }

        public float Energy
        {
            get { return energy; }
            set { energy = value; }
        }

        public bool SpeedBurst
        {
            get { return speedBurst; }
            set { speedBurst = value; }
        }



        public List<PowerOrb> InstalledPowerOrbs
        {
            get { return installedPowerOrbs; }
            // Assigning a new list changes every stat getter at once, because they all read this
            // list.
            set { installedPowerOrbs = value; }
        }

        public List<Weapon> Turrets
        {
            get { return turrets; }
            set { turrets = value; }
        }

        public List<OrientedRectangle> CollisionRects
        {
            get { return collisionRects; }
            set { collisionRects = value; }
        }

        private void RemoveSelfFromNetworkShips()
        {
            // Enemies and player bases are checked in both the NPC and enemy maps. The existence
            // checks mean a second call, from ExplodeShip and then the warp-out path, finds
            // nothing to remove.
            if (parentScene.NetworkSession != null && netType == NetworkEntityType.EnemyType || netType == NetworkEntityType.PlayerBaseType)
            {
                if (parentScene.NetworkShips.DoesNPCShipExist(networkId))
                {
                    parentScene.NetworkShips.RemoveNPCShip(networkId);
                }
                if (parentScene.NetworkShips.DoesEnemyExist(networkId))
                {
                    parentScene.NetworkShips.RemoveEnemy(networkId);
                }
            }
            else if (parentScene.NetworkSession != null && this == parentScene.Player.Ship && parentScene.NetworkShips.DoesPlayerShipExist(networkId))
            {
                // A player ship is only removed from the player map when it is the local player's
                // own ship.
                parentScene.NetworkShips.RemovePlayerShip(networkId);
            }
        }

        public void ExplodeShip()
        {
            // The local player's death stops controller rumble and raises the scene's PlayerDied
            // flag.
            if (this == parentScene.Player.Ship)
            {
                parentScene.VibrateManager.ShutOffAllVibration();
                parentScene.PlayerDied = true;
            }

            RemoveSelfFromNetworkShips();

            // Only enemy ships give score feedback and drop money or power orbs.
            if (type == EntityType.ENEMY_TYPE)
            {
                int orbValue = 0;
                float orbScale = .3f;
                float remainingValue = Attributes.ShipValue;

                if (IsEnemyStation)
                {
                    if (Attributes.Name.Contains("Center"))
                    {
                        NotificationSystem.AddNotification("Enemy base has been destroyed!", K.position, Color.White, true, true, parentScene.Time);
                    }
                    else
                    {
                        // Example: if RemainingParts returns 3, the message reads " 2 enemy
                        // sections remaining." If it returns 1, the core message is shown instead.
                        int remainingParts = parentScene.EnemyStation.RemainingParts() - 1;
                        string message = "";
                        if (remainingParts > 0)
                        {
                            message = " " + remainingParts.ToString() + " enemy sections remaining.";
                        }
                        else
                        {
                            message = "Station core is now vulnerable!";
                        }
                        NotificationSystem.AddNotification(message, K.position, Color.White, true, true, parentScene.Time);
                    }
                    parentScene.AudioManager.PlaySound("Chime1");
                }

                // In Intercept, a ship of 500000 weight or more adds 3 ambush kills, and one of
                // 200000 or more adds 1.
                if (Attributes.Weight >= 200000f && parentScene.LocalGameData.GameMode == GameMode.Intercept)
                {
                    if (Attributes.Weight >= 500000f)
                    {
                        parentScene.LocalGameData.CurrentAmbushKills += 3;
                    }
                    else
                    {
                        parentScene.LocalGameData.CurrentAmbushKills += 1;
                    }
                    NotificationSystem.AddNotification("Transport destroyed! Score: " + parentScene.LocalGameData.CurrentAmbushKills.ToString(), K.position, Color.White, true, true, parentScene.Time);
                    parentScene.AudioManager.PlaySound("Chime1");
                }

                // Worthless tiny ships still drop an orb in story mode
                if (Attributes.ShipValue == 0f && type == EntityType.ENEMY_TYPE && Attributes.SizeType == ShipSizeType.Small &&
                    parentScene.LocalGameData.GameMode == GameMode.Story && parentScene.OrbPool.AvailableCount > 0)
                {
                    MoneyOrb orb = parentScene.AddMoneyOrb(0);
                    if (orb != null)
                    {
                        orb.LayerDepth = 1f;
                        orb.K.position = K.position;
                        orb.K.velocity = K.velocity;
                        orb.Scale = 2.7f;
                        // The zero-value orb's inherited speed is capped at 15 before the random
                        // scaling and kick below.
                        if (orb.K.velocity.Length() > 15f)
                        {
                            orb.K.velocity.Normalize();
                            orb.K.velocity *= 15f;
                        }
                        orb.K.velocity *= RandomMath.RandomBetween(.5f, 1f);
                        orb.K.velocity += AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi)) * Attributes.CollisionRadius / 128f;
                    }
                }

                // Split the ship's value into money orbs
                while (remainingValue > 1f)
                {
                    if (remainingValue >= 1000f)
                    {
                        orbValue = 1000;
                        orbScale = .9f;
                    }
                    else if (remainingValue >= 250f)
                    {
                        orbValue = 250;
                        orbScale = .5f;
                    }
                    else if (remainingValue >= 100f)
                    {
                        orbValue = 100;
                        orbScale = .3f;
                    }
                    else if (remainingValue >= 50f)
                    {
                        orbValue = 50;
                        orbScale = .3f;
                    }
                    else
                    {
                        // The small addition keeps a float remainder such as 24.99999 from
                        // truncating to 24.
                        orbValue = (int)(remainingValue + 0.0001);
                        orbScale = .3f;
                    }
                    orbValue = Math.Abs(orbValue);
                    // The value is subtracted even when the pool has no free orb, so value that
                    // finds no slot is lost rather than retried.
                    remainingValue -= orbValue;

                    if (parentScene.OrbPool.AvailableCount > 0)
                    {
                        MoneyOrb orb = parentScene.AddMoneyOrb(orbValue);
                        if (orb != null)
                        {
                            orb.LayerDepth = 1f;
                            orb.K.position = K.position;
                            orb.K.velocity = K.velocity;
                            orb.Scale = orbScale * 4f;
                            // Orb speed is capped at a tenth of the ship's value. Example: a ship
                            // worth 500 caps its orbs at 50 before the random scaling.
                            if (orb.K.velocity.Length() > Attributes.ShipValue / 10f)
                            {
                                orb.K.velocity.Normalize();
                                orb.K.velocity *= Attributes.ShipValue / 10f;
                            }
                            orb.K.velocity *= RandomMath.RandomBetween(.5f, 1f);
                            // The random outward kick grows with hull size, at 1/128 of the
                            // collision radius.
                            orb.K.velocity += AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi)) * Attributes.CollisionRadius / 128f;
                        }
                    }
                }

                // Power orbs drop only in story mode after level 1, and only from enemies.
                if (parentScene.LocalGameData.GameMode == GameMode.Story && parentScene.LocalGameData.CurrentLevel > 1)
                {
                    PowerOrbHelper.DropRandomPowerOrb(this, parentScene);
                }
            }

            if (!IsEnemyStation || !Attributes.Name.Contains("Center"))
            {
                // The explosion's strength is max armour plus collision radius, taken from the
                // attributes.
                parentScene.AddShipExplosion(K.position, Attributes.CollisionRadius, 0f, EntityType.ENEMY_TYPE, Color.LightGoldenrodYellow, Attributes.MaxArmor + Attributes.CollisionRadius, false);
            }
            parentScene.AudioManager.PlaySound("ExplosionCrack", 2f, 0f, Scene.camera, K.position);
            RemovePossibleBeams();
            // The beams are removed first, then the ship is flagged, matching the warp-out path in
            // Update.
            removalFlag = true;
        }

        public void RemovePossibleBeams()
        {
            // Only the slots in use are visited, since the others never loaded a weapon.
            for (int i = 0; i < Attributes.NumGuns; i++)
            {
                fixedGuns[i].RemoveBeam(parentScene);
            }
            for (int i = 0; i < Attributes.NumTurrets; i++)
            {
                turrets[i].RemoveBeam(parentScene);
            }
        }

        public void ProcessLocalCollision(float damage, DamageType damageType, bool hasEmpEffect)
        {
            // This routes the hit by damage type. Normal damage spills from shields into armour,
            // and shield damage never reaches armour. Types not listed here do nothing.
            if (damageType == DamageType.Normal)
            {
                TakeDamage(damage, hasEmpEffect);
            }
            else if (damageType == DamageType.Healing)
            {
                RecieveHeal(damage);
            }
            else if (damageType == DamageType.HealArmor)
            {
                RecieveArmorHeal(damage);
            }
            else if (damageType == DamageType.HealShield)
            {
                RecieveShieldHeal(damage);
            }
            else if (damageType == DamageType.Shield)
            {
                TakeShieldDamage(damage, hasEmpEffect);
            }
            else if (damageType == DamageType.HealArmor)
            {
                RecieveArmorHeal(damage);
            }
        }

        public void ProcessCollision(float damage, DamageType damageType, ProjectileType projType, NetworkEntityType ownerNetType, int AttackerNetworkId, bool hasEmpEffect = false, bool isSeperateThread = false)
        {
            // Offline, every hit applies locally. Online, a hit applies only when a local player
            // is involved, or when the host settles hits between player-base, enemy and
            // enemy-on-enemy.
            if (parentScene.NetworkSession == null)
            {
                ProcessLocalCollision(damage, damageType, hasEmpEffect);
            }
            else if (ownerNetType == NetworkEntityType.PlayerType || NetType == NetworkEntityType.PlayerType ||
                     ((ownerNetType == NetworkEntityType.PlayerBaseType || netType == NetworkEntityType.PlayerBaseType ||
                     (ownerNetType == NetworkEntityType.EnemyType && netType == NetworkEntityType.EnemyType))
                      && parentScene.NetworkSession.IsHost))
            {
                // The attacker is only recorded while the ship is alive. Hits that land after
                // armour reaches zero then do not change who gets the kill.
                if (armor > 0f)
                {
                    // These record the attacker that Update later credits, or names in the death
                    // packet.
                    lastNetworkIdDamage = AttackerNetworkId;
                    lastNetTypeDamage = ownerNetType;
                }
                // A remote player's ship takes no local damage, and its hits are not queued for
                // sending. Only the side that owns the ship applies damage to it and then sends
                // that damage out.
                if (NetType != NetworkEntityType.RemotePlayerType)
                {
                    ProcessLocalCollision(damage, damageType, hasEmpEffect);

                    // The raw damage is queued, not the amount actually taken. Update's periodic
                    // WriteDamagePacketsFromBeamCollection sends it.
                    BeamDamageStruct beam = new BeamDamageStruct();
                    beam.Damage = damage;
                    beam.DamageType = damageType;
                    beam.HasEmpEffect = hasEmpEffect;
                    beam.AttackerID = AttackerNetworkId;
                    beam.networkEntityType = ownerNetType;

                    lock (beamDamageCollection)
                    {
                        beamDamageCollection.Add(beam);
                    }
                }
            }
            // Damage dealt by a player to an enemy counts toward the multiplayer score whether or
            // not the hit was applied locally.
            if (ownerNetType == NetworkEntityType.PlayerType && netType == NetworkEntityType.EnemyType)
            {
                if (parentScene.NetworkSession != null)
                    parentScene.LocalGameData.MultiplayerScores.AddDamage(damage, (int)parentScene.NetworkSession.LocalGamers[0].Id);
                else
                    parentScene.LocalGameData.MultiplayerScores.AddDamage(damage, 0);
            }
        }

        /// <summary>
        /// If the collisions have come from a beam, it is often multiple damages from the same 
        /// beam. They are then aggregated and one packet with the total damage is sent. This
        /// method is neccessary because those damages happen, per frame, and rather frequently,
        /// so this method sums the damages and sends out one message describing the total damage.
        /// </summary>
        public void WriteDamagePacketsFromBeamCollection()
        {
            // Drains the whole pending list each call. Entries that share attacker, damage type
            // and attacker net type merge into the first one, so one packet goes out per group.
            // Example: hits of 3, 4 and 5 from attacker 2 become one packet of 12.
            while (beamDamageCollection.Count > 0)
            {
                // The head entry is taken as the base of a new group. The scan below merges every
                // later match into it.
                BeamDamageStruct first = beamDamageCollection[0];
                lock (beamDamageCollection)
                {
                    beamDamageCollection.RemoveAt(0);
                }

                for (int i = 0; i < beamDamageCollection.Count; i++)
                {
                    BeamDamageStruct current = beamDamageCollection[i];
                    if (current.AttackerID == first.AttackerID &&
                        current.DamageType == first.DamageType &&
                        current.networkEntityType == first.networkEntityType)
                    {
                        // A merged packet carries the EMP effect if any of its parts did.
                        if (current.HasEmpEffect) first.HasEmpEffect = true;
                        first.Damage += current.Damage;
                        lock (beamDamageCollection)
                        {
                            beamDamageCollection.RemoveAt(i);
                        }
                        // Step back so the entry that slid into slot i after the removal is still
                        // checked.
                        i--;
                    }
                }
                // One packet is sent per merged group, addressed by this ship's network id and
                // type.
                parentScene.WriteDamagePacket(first.DamageType, first.Damage, this.NetworkID, first.AttackerID, this.netType, first.networkEntityType, first.HasEmpEffect, false);
            }
        }

        public void TakeEnergyDamage(float damage)
        {
            // Nothing happens when energy is already zero or below. Otherwise the result is
            // clamped at 0.
            if (energy > 0f)
            {
                energy -= damage;
                if (energy < 0f)
                {
                    energy = 0f;
                }
            }
        }

        public void RecieveHeal(float damage)
        {
            // Armour is healed first, and shields only once armour is full. Overflow is discarded:
            // armour at 95 of 100 healed by 20 ends at 100 with shields unchanged.
            if (armor < MaxArmor)
            {
                armor += damage;
                if (armor > MaxArmor)
                {
                    armor = MaxArmor;
                }
            }
            else if (shields < MaxShield)
            {
                shields += damage;
                if (shields > MaxShield)
                    shields = MaxShield;
            }
        }

        public void RecieveArmorHeal(float damage)
        {
            // These heals clamp at the current orb-adjusted maximum and do nothing when already
            // full.
            if (armor < MaxArmor)
            {
                armor += damage;
                if (armor > MaxArmor)
                    armor = MaxArmor;
            }
        }

        public void RecieveShieldHeal(float damage)
        {
            if (shields < MaxShield)
            {
                shields += damage;
                if (shields > MaxShield)
                    shields = MaxShield;
            }
        }

        public void TakeShieldDamage(float damage, bool hasEmpEffect)
        {
            // Invulnerable ships ignore shield damage entirely, EMP included.
            if (invulnerable) return;

            TimeSinceLastDamageSeconds = 0;
            
            // Unlike TakeDamage, a shield hit without EMP clears an EMP already in effect.
            this.isEffectedByEmp = hasEmpEffect;
            if (isEffectedByEmp)
            {
                currentEmpEffectTime = empDuration;
            }
            // Shields bottom out at zero. Example: 30 damage against 10 shields leaves 0 shields
            // and armour untouched.
            if (shields > 0f)
            {
                if (shields < damage)
                {
                    shields = 0f;
                }
                else
                {
                    shields -= damage;
                }
            }
        }

        public void TakeDamage(float damage, bool hasEmpEffect)
        {
            // The invulnerability check comes before everything else, so no timer, EMP or rumble
            // is applied.
            if (invulnerable) return;

            TimeSinceLastDamageSeconds = 0;

            if (this == parentScene.Player.Ship && damage > 0f && shields < MaxShield * .05f)
            {
                // The rumble strength is the fraction of armour lost. It only fires once shields
                // are below 5%.
                float per = 1 - armor / MaxArmor;
                // Example: 250 of 1000 armour left gives a rumble strength of 0.75.
                parentScene.VibrateManager.SetVibration(per, 0f, parentScene.ControllingPlayer, parentScene.LocalPlayerData.ControllerRumble);
            }

            // The central station core is never disabled by EMP. Larger ships recover sooner, and
            // friendly ships recover in 1 s, or 0.5 s in deathmatch.
            if (hasEmpEffect && !(IsEnemyStation && Attributes.Name.Contains("Center")))
            {
                isEffectedByEmp = true;
                currentEmpEffectTime = empDuration;

                // The size checks run in order. Small ships keep 2500 ms, Medium gets 2000, Large
                // 1500 and ExtraLarge 1000. The player check runs last and overrides all of them.
                if (Attributes.SizeType == ShipSizeType.Medium)
                {
                    currentEmpEffectTime = 2000;
                }
                if (Attributes.SizeType == ShipSizeType.Large)
                {
                    currentEmpEffectTime = 1500;
                }
                if (Attributes.SizeType == ShipSizeType.ExtraLarge)
                {
                    currentEmpEffectTime = 1000;
                }
                if (type == EntityType.PLAYER_TYPE)
                {
                    currentEmpEffectTime = 1000;
                    if (parentScene != null && parentScene.LocalGameData.GameMode == GameMode.Deathmatch)
                    {
                        currentEmpEffectTime = 500;
                    }
                }
            }
            // Damage beyond the shields carries into armour. Example: 30 damage against 10 shields
            // leaves 0 shields and takes 20 armour.
            if (shields > 0f)
            {
                if (shields < damage)
                {
                    float newDamage = damage - shields;
                    shields = 0f;
                    armor -= newDamage;
                }
                else
                {
                    shields -= damage;
                }
            }
            else
            {
                armor -= damage;
            }
        }

        public void AddEnergy(float energy)
        {
            // Only the top is clamped. A negative amount can push energy below zero.
            Energy += energy;

            if (Energy > MaxEnergy)
            {
                Energy = MaxEnergy;
            }
        }

        public void RepairArmor(float damage)
        {
            // Repair adds first and then clamps at MaxArmor.
            armor += damage;
            if (armor > MaxArmor)
            {
                armor = MaxArmor;
            }
        }

        public bool DispenseGravWell(Scene scene, bool hasEmpEffect)
        {
            // A new well is placed only if this ship's previous one is gone or no longer its own.
            // Remote players always place one, because their requests come from elsewhere.
            if(currentGravWell == null || currentGravWell.Removable || currentGravWell.OrbType != OrbType.GravityWell || currentGravWell.OwnerNetID != networkId || netType == NetworkEntityType.RemotePlayerType)
            {
                // The well is placed at the ship's position with its owner's type and network id.
                // It returns true when a well was placed and false when the existing one was kept.
                currentGravWell = scene.AddGravWell(100, 4000, type, netType, NetworkID);
                currentGravWell.K.position = K.position;
                return true;
            }
            return false;
        }

        public void DispenseEnergyWall(Scene scene, bool hasEmpEffect)
        {
            // Only one energy wall exists per ship: the old one is marked for removal before the
            // new one goes out.
            if (currentEnergyWall != null && !currentEnergyWall.Removable)
            {
                currentEnergyWall.Removable = true;
            }
            // The new wall is placed at the ship and turned a quarter turn from its heading.
            currentEnergyWall = scene.AddEnergyWall(250, 4000, type, netType, NetworkID);
            currentEnergyWall.K.position = K.position;
            currentEnergyWall.K.orientation = K.orientation + MathHelper.PiOver2;
        }

        public void Repel(Scene scene, bool hasEmpEffect)
        {
            // The ring state is restarted from zero, and the wave stays centred here while Update
            // expands it.
            repelPosition = K.position;
            repelActivated = true;
            currentRepelTime = repelTime;
            repelCircle = 0;
            repelScale = 0;
            // The wave also adds a shockwave and plays the repel sound at the ship's position.
            scene.AddShockwave(K.position, 3000, .01f, type, netType, NetworkID, Color.CornflowerBlue, true, hasEmpEffect);
            scene.AudioManager.PlaySound("Repel", 1f, 0f, Scene.camera, K.position);
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 camPos)
        {
            // A default Color is fully transparent, so a ship that is not friendly or has no orbs
            // draws its glow invisibly.
            Color initialColor = new Color();

            // A friendly ship's glow tint is the average of its orb colours, each weighted by orb
            // level. It pulses through alpha 194 to 226.
            foreach(Ship s in parentScene.FriendlyShips)
            {
                if (this == s)
                {
                    Vector4 source = Vector4.Zero;
                    int entrop = 0;
                    foreach (PowerOrb po in this.InstalledPowerOrbs)
                    {
                        int addcol = (int)po.Attributes.Level;
                        if (po.Attributes.Type == PowerOrbTypes.Pearl)
                        {
                            // Pearl orbs contribute a fixed bluish colour instead of their own.
                            source += new Vector4(.35f, .35f, 1f, 1f) * addcol;
                        }
                        else source += po.Attributes.Color.ToVector4() * addcol;
                        entrop += addcol;
                    }
                    if (entrop > 0)
                    {
                        initialColor = new Color(source / entrop);
                        // Example: a level 1 red orb and a level 3 blue orb blend to three
                        // quarters blue and one quarter red.
                        float f = (float)Math.Sin(parentScene.Time * 1000 * .03f);
                        float mult = 210f + 16 * f;
                        initialColor.A = (byte)(mult);
                    }
                }
            }
            if (Attributes.Name.Contains("Mk"))
            {
                Vector2 origin = new Vector2(playerGlowTexture.Width, playerGlowTexture.Height) / 2f;
                float rad = (690 + playerGlowTexture.Width * scale * Scene.camera.zoom * .5f) / Scene.camera.zoom;
                if (Vector2.DistanceSquared(K.position, camPos) < rad * rad)
                    spriteBatch.Draw(playerGlowTexture, K.position - camPos,
                                    null, initialColor, K.orientation, origin, scale, SpriteEffects.None, layerDepth - 0.01f);
            }

            if (IsSquadLeader)
            {
                squadLeaderRotation += 0f;
                // The aura is drawn 1.5 radii above the ship at a fixed 35% opacity.
                float squadScale = (Attributes.CollisionRadius + 40) * sensorAmplifier / squadLeaderTexture.Width;
                spriteBatch.Draw(squadLeaderTexture, K.position - camPos - new Vector2(0, Attributes.CollisionRadius * sensorAmplifier),
                    null, new Color(1f, 1f, 1f, 0.35f), squadLeaderRotation,
                    new Vector2(squadLeaderTexture.Width / 2, squadLeaderTexture.Height / 2), squadScale,
                    SpriteEffects.None, layerDepth);
            }

            base.Draw(spriteBatch, camPos);

            // Only the local player's own ship shows a shield ring.
            if (this == parentScene.Player.Ship)
            {
                // The shield ring's opacity follows the shield fraction.
                Color initialShieldColor = new Color(1, 1, 1, Shields / MaxShield);
                // The ring's diameter is twice the collision radius plus 40, divided by the
                // texture width.
                float sScale = (Attributes.CollisionRadius + 40) * 2 / shieldTexture.Width;
                spriteBatch.Draw(shieldTexture, K.position - camPos,
                    null, initialShieldColor, 0f,
                    new Vector2(shieldTexture.Width / 2, shieldTexture.Height / 2), sScale,
                    SpriteEffects.None, layerDepth);
            }

            if (invulnerable && !IsEnemyStation)
            {
                // Both invulnerability layers use this scale. The second layer spins at 4 radians
                // per second of scene time.
                invulnScale = (Attributes.CollisionRadius * 2 + 40) / shieldTexture.Width;
                spriteBatch.Draw(invulnTexture1, K.position - camPos,
                    null, Color.White, 0f,
                    new Vector2(invulnTexture1.Width / 2, invulnTexture1.Height / 2), invulnScale,
                    SpriteEffects.None, layerDepth + .01f);
                spriteBatch.Draw(invulnTexture2, K.position - camPos,
                    null, Color.White, (float)parentScene.Time * 4,
                    new Vector2(invulnTexture2.Width / 2, invulnTexture2.Height / 2), invulnScale,
                    SpriteEffects.None, layerDepth + .01f);
            }

            // Weapons and engines are hidden for the whole warp-out, leaving only the fading hull.
            if (!warpOut)
            {
                for (int i = 0; i < Attributes.NumGuns; i++)
                {
                    if (fixedGuns[i].Sprite != null)
                    {
                        fixedGuns[i].Draw(spriteBatch, camPos);
                    }
                }

                for (int i = 0; i < Attributes.NumTurrets; i++)
                {
                    if (turrets[i].Sprite != null)
                    {
                        turrets[i].Draw(spriteBatch, camPos);
                    }
                }

                // EMP-disabled ships show no engines.
                if (!Disabled)
                {
                    // The local player's engines are hidden when the engines are cut, or when
                    // independent movement has thrust below 0.1.
                    if (this != parentScene.Player.Ship ||
                        (!XInputHelper.XGamePad.CurrentStatus.CutEngines &&
                        (XInputHelper.XGamePad.CurrentStatus.CurrentMovementType != MovementType.Independent ||
                        XInputHelper.XGamePad.CurrentStatus.ThrustMagnitude >= .1f)))
                    {
                        for (int i = 0; i < Attributes.NumEngines; i++)
                        {
                            if (engines[i].Sprite != null)
                            {
                                engines[i].Draw(spriteBatch, camPos);
                            }
                        }
                    }
                }
            }
        }

        public override void DrawGlow(SpriteBatch spriteBatch, Vector2 camPos)
        {
            base.DrawGlow(spriteBatch, camPos);
            if (!warpOut)
            {
                for (int i = 0; i < Attributes.NumGuns; i++)
                {
                    if (fixedGuns[i].Sprite != null)
                    {
                        fixedGuns[i].DrawGlow(spriteBatch, camPos);
                    }
                }

                for (int i = 0; i < Attributes.NumTurrets; i++)
                {
                    if (turrets[i].Sprite != null)
                    {
                        turrets[i].DrawGlow(spriteBatch, camPos);
                    }
                }

                // Unlike Draw, the engine glow ignores the local gamepad's engine-cut and thrust
                // state.
                if (!Disabled)
                {
                    for (int i = 0; i < Attributes.NumEngines; i++)
                    {
                        if (engines[i].Sprite != null)
                        {
                            engines[i].DrawGlow(spriteBatch, camPos);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The field order here must match ReadPlayerPacket exactly. Position, velocity,
        /// acceleration and the two orientations travel as half-precision floats.
        /// </summary>
        public void WritePlayerPacket(PacketWriter writer, GameTime gameTime)
        {
            float orient;
            // The fresh input orientation is sent when one was set this update, otherwise the
            // hull's own.
            if (inputOrientationRecieved)
            {
                orient = inputOrientation;
            }
            else
            {
                orient = K.orientation;
            }
            Vector2 acceleration;
            if (speedHasBeenLimited)
            {
                // With the speed clamped, the receiver's ApplyPrediction extrapolates with zero
                // acceleration.
                acceleration = Vector2.Zero;
            }
            else
            {
                acceleration = K.acceleration;
            }

            HalfVector2 vec0 = new HalfVector2(K.position);
            HalfVector2 vec1 = new HalfVector2(K.velocity);
            HalfVector2 vec2 = new HalfVector2(acceleration);

            // Send the orientation for this ship turret
            HalfVector2 vec3 = new HalfVector2(new Vector2(orient, turrets[0].K.orientation));

            // The packet type byte is written first. ReadPlayerPacket starts at the send time, so
            // its caller must consume this byte beforehand.
            writer.Write((byte)PacketType.PlayerShipPacket);
            // The sender's game time in seconds is sent so the receiver can measure the packet's
            // age.
            writer.Write((float)gameTime.TotalGameTime.TotalSeconds);
            writer.Write(energy);
            writer.Write(vec0.PackedValue);
            writer.Write(vec1.PackedValue);
            writer.Write(vec2.PackedValue);
            writer.Write(vec3.PackedValue);
            writer.Write(gunsFiring);
            writer.Write(turretsFiring);
            writer.Write(invulnerable);
            writer.Write(afterburner);
            writer.Write(cloaked);
            writer.Write(speedBurst);
            writer.Write(HasEmpWeapons);
        }

        public void ReadPlayerPacket(PacketReader reader, GameTime gameTime, TimeSpan latency, bool enablePrediction)
        {
            // What was the time the packet was sent out?
            float packetSendTime = reader.ReadSingle();
            // Energy is applied immediately, before the NaN check further down.
            energy = reader.ReadSingle();

            // Read the state of the ship from the network packet.
            HalfVector2 posVec = new HalfVector2();
            HalfVector2 velocityVec = new HalfVector2();
            HalfVector2 accelVec = new HalfVector2();
            HalfVector2 orientVec = new HalfVector2();

            // The four packed values are read in the order they were written: position, velocity,
            // acceleration, then the pair of orientations.
            posVec.PackedValue = reader.ReadUInt32();
            velocityVec.PackedValue = reader.ReadUInt32();
            accelVec.PackedValue = reader.ReadUInt32();
            orientVec.PackedValue = reader.ReadUInt32();

            gunsFiring = reader.ReadBoolean();
            turretsFiring = reader.ReadBoolean();

            // A disabled ship ignores the remote firing flags.
            if (isEffectedByEmp)
            {
                gunsFiring = false;
                turretsFiring = false;
            }

            // The firing flags are copied to the slots in use, so the remote ship fires with the
            // sender's timing.
            for (int i = 0; i < Attributes.NumTurrets; i++)
            {
                Turrets[i].IsFiring = turretsFiring;
            }

            for (int i = 0; i < Attributes.NumGuns; i++)
            {
                fixedGuns[i].IsFiring = gunsFiring;
            }

            invulnerable = reader.ReadBoolean();
            afterburner = reader.ReadBoolean();
            cloaked = reader.ReadBoolean();
            speedBurst = reader.ReadBoolean();
            HasEmpWeapons = reader.ReadBoolean();

            Vector2 pos = posVec.ToVector2();
            Vector2 vel = velocityVec.ToVector2();
            Vector2 accel = accelVec.ToVector2();
            // X carries the hull orientation and Y the turret orientation.
            Vector2 orient = orientVec.ToVector2();

            // A corrupted or out-of-range half value is dropped here, so it never reaches the
            // ship's state. The flags above have already been applied by this point.
            if (float.IsNaN(pos.X) || float.IsNaN(vel.X) || float.IsNaN(accel.X)
                || float.IsNaN(pos.Y) || float.IsNaN(vel.Y) || float.IsNaN(accel.Y))
            {
                return;
            }

            // Only latestState is updated here. The visible ship converges toward it through
            // ArriveToPacketPosition in RemoteUpdate.
            latestState.position = pos;
            latestState.velocity = vel;
            latestState.acceleration = accel;

            latestState.orientation = orient.X;

            // Every pooled turret slot gets the single sent orientation.
            foreach (Weapon turret in this.Turrets)
            {
                turret.K.orientation = orient.Y;
            }

            updatesSincePacketRecieved = 0;

            if (enablePrediction)
            {
                // Extrapolate the state forward in time, based on
                // how long the information has been in transit.
                ApplyPrediction(gameTime, latency, packetSendTime);
            }
        }

        private void ApplyPrediction(GameTime gameTime, TimeSpan latency, float packetSendTime)
        {
            // Work out how much time has passed since this update was built.
            float currentTime = (float)gameTime.TotalGameTime.TotalSeconds;
            // The age includes both network transit and any clock offset between the two machines.
            float age = currentTime - packetSendTime;

            // Adjust the input latency to take the age of the update into account.
            clockDelta.AddValue(age);
            // The clock gap between the two machines is removed by subtracting the rolling average
            // age. Only the change from normal adds to the latency.
            float ageDelta = age - clockDelta.AverageValue;
            latency += TimeSpan.FromSeconds(ageDelta);

            // The prediction advances in 1/60 s steps, up to 120 of them, or 2 s. Example: 100 ms
            // of adjusted latency gives 6 steps.
            TimeSpan step = TimeSpan.FromSeconds(1.0 / 60.0);
            float orient = latestState.orientation;
            // Apply as many frames of prediction as necessary to cover the
            // latency time.
            for (int i = 0; (latency >= step) && (i < 120); latency -= step, i++)
            {
                // Each pass advances latestState by one call to its own Update.
                latestState.Update(gameTime);
            }
            // The orientation is put back, so prediction moves position and velocity but never
            // turns the ship.
            latestState.orientation = orient;
        }


        private void ArriveToPacketPosition()
        {
            // The ship turns toward the remote orientation first, whichever branch below is taken.
            Steering.GetFaceSteering(this, latestState.orientation);
            Vector2 desiredDir = (latestState.position - K.position);
            float dist = desiredDir.Length();

            if (speedBurst)
            {
                // During a speed burst the remote velocity is copied as is, and the position
                // correction is skipped.
                K.velocity = latestState.velocity;
                return;
            }

            // Within 400 units the ship takes the remote motion directly and closes 5% of the
            // position gap each update. Farther away it steers toward the target, with
            // acceleration capped at 8× thrust/weight.
            if (dist < 400)
            {
                K.velocity = latestState.velocity;
                K.acceleration = latestState.acceleration;

                Vector2 deltaPos = K.position - latestState.position;
                // This only compares positive components, so a gap in the negative direction skips
                // the snap.
                if (deltaPos.X > 1 || deltaPos.Y > 1)
                {
                    float d = deltaPos.Length();
                    deltaPos.Normalize();
                    K.position = latestState.position + deltaPos * d * .95f;
                }
                return;
            }

            // The ship aims for 1.2 times the remote speed, so it can catch up while steering
            // toward the target.
            float speedMultiplier = latestState.velocity.Length() * 1.2f;
            
            desiredDir.Normalize();
            desiredDir *= speedMultiplier;
            desiredDir -= K.velocity;
            // Example: thrust 5000 and weight 1000 give 5, capping the correction at 40 before the
            // final 0.9 damping brings it to 36.
            float maxAccel = Attributes.Thrust/Attributes.Weight;
            if(desiredDir.Length() > maxAccel*8)
            {
                desiredDir.Normalize();
                desiredDir *= maxAccel*8;
            }
            K.acceleration = desiredDir;
            
            K.acceleration *= .9f;
        }

        private void ApplySmoothing()
        {
        }

        private void ApplyCubicSpline()
        {
        }

        #region IDisposable Members

        ~Ship()
        {
            Dispose(true);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // After this runs, turrets and fixedGuns are null, so Update, Draw, Range and the
                // load methods must not be called on this ship again.
                lock (this)
                {
                    turrets.Clear();
                    turrets = null;

                    fixedGuns.Clear();
                    fixedGuns = null;
                }
            }
        }

        #endregion
    }
}
