/*
 * Holds one run's mothership and progress state: level, game mode, hull armour, turret repair
 * levels, multiplayer scores and tutorial flags, together with static per-level turret tables. The
 * constructor calls Reset, and the per-mode turret setters overwrite the repair levels for a given
 * mode or story level. RepairLevel is also used as an index: AbaddonTurretFileStrings and
 * AbaddonTurretPrices are read with it, and MaxTurretLevel caps how far the repair menu lets it
 * climb.
 */
using System;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// This is a struct held in an array, so writes through AbaddonTurretInfo[i] change the stored
    /// element in place.
    /// </summary>
    public struct TurretInfo
    {
        /// <summary>
        /// Used as an index into AbaddonTurretFileStrings. The setters in GameData keep it between
        /// 0 and 5.
        /// </summary>
        public int RepairLevel { get; set; }
    }

    public class GameData
    {
        /// <summary>
        /// The field initialisers and Reset both start from these two constants.
        /// </summary>
        private const int initialLevel = 0;
        private const int initialArmor = 12500;
        /// <summary>
        /// Six entries, one for each repair level from 0 to 5, so the entry at a turret's
        /// RepairLevel is the weapon file for that level.
        /// </summary>
        public static readonly string[] AbaddonTurretFileStrings = new string[]
        {
            "Weapons/AbaddonLaserTurretDamaged", "Weapons/AbaddonLaserTurret", "Weapons/AbaddonSeekerTurret",
            "Weapons/AbaddonRocketTurret", "Weapons/AbaddonBeamTurret", "Weapons/AbaddonRailTurret"
        };

        /// <summary>
        /// The array is indexed by the current repair level (0 to 4). MaxTurretLevel never exceeds
        /// 5, so a check of level &lt; max keeps the index in range.
        /// </summary>
        public static readonly int[] AbaddonTurretPrices = new int[]
        {
            1000, 2500, 4000, 9000, 18000
        };

        /// <summary>
        /// Parallel to AbaddonTurretFileStrings, with one size for each repair level from 0 to 5.
        /// </summary>
        public static readonly ShipSizeType[] AbaddonTurretMinimumSizes = new ShipSizeType[]
        {
            ShipSizeType.Small, ShipSizeType.Small, ShipSizeType.Medium, ShipSizeType.Large, ShipSizeType.ExtraLarge, ShipSizeType.ExtraLarge
        };

        private int currentAmbushKills = 0;

        /// <summary>
        /// The mothership has 10 turret slots, and every turret loop below runs over this length.
        /// </summary>
        private TurretInfo[] abbaddonTurretInfo = new TurretInfo[10];
        private int currentLevel = initialLevel;
        private GameMode gameMode = GameMode.Survival;
        private float currentLevelAngle = 0f;
        private float abaddonArmor = initialArmor;
        MultiplayerScores scores = new MultiplayerScores();

        /// <summary>
        /// Static, so one value is shared by every GameData instance, and Reset leaves it
        /// unchanged.
        /// </summary>
        public static int maxTurretRepairLevel = 0;
        public bool FirstPowerOrbPickUp = false;
        public bool FirstTutorialUndock;
        public bool FirstTutorialGreenCollect;
        public bool FirstTutorialTurretRepair;
        public bool FirstTutorialTurretUpgrade;
        public bool FirstTutorialAbaddonDefense;
        public bool FirstTutorialAbaddonRepair;
        /// <summary>
        /// While this is false in Tutorial mode, the repair menu refuses every turret upgrade.
        /// </summary>
        public bool FirstTutorialGuardianPurchased = false;
        /// <summary>
        /// The large values keep these tutorial times out of reach until a tutorial step sets them.
        /// </summary>
        public int FirstTutorialTurretUpgradeTime = 999999;
        public int FirstTutorialAbaddonDockTime = 9999999;
        public int CurrentSlot = 0;
        public bool GameModeConvo = false;

        /// <summary>
        /// Reset runs here, so a new instance already has slot 2 at repair level 1 and the tutorial
        /// times set.
        /// </summary>
        public GameData()
        {
            Reset();
        }

        // Properties

        public int CurrentLevel
        {
            get { return currentLevel; }
            set { currentLevel = value; }
        }

        public bool FriendlyFire
        {
            // Derived from the mode rather than stored: true only in Deathmatch.
            get { return gameMode == GameMode.Deathmatch; }
        }

        public GameMode GameMode
        {
            get { return gameMode; }
            set { gameMode = value; }
        }

        public MultiplayerScores MultiplayerScores
        {
            get { return scores; }
            set { scores = value; }
        }

        /// <summary>
        /// The getter returns the stored array itself, so callers that write
        /// AbaddonTurretInfo[i].RepairLevel change this data. The setter replaces the array, and
        /// the loops here follow its Length.
        /// </summary>
        public TurretInfo[] AbaddonTurretInfo
        {
            get { return abbaddonTurretInfo; }
            set { abbaddonTurretInfo = value; }
        }

        public float AbaddonArmor
        {
            get { return abaddonArmor; }
            set { abaddonArmor = value; }
        }

        public int CurrentAmbushKills
        {
            get { return currentAmbushKills; }
            set { currentAmbushKills = value; }
        }

        public float CurrentLevelAngle
        {
            get
            {
                return currentLevelAngle;
            }
            set
            {
                currentLevelAngle = value;
            }
        }

        /// <summary>
        /// Level, armour and kills are reset before the turrets, and the turrets are reset before
        /// the scores and tutorial flags. The mode, the slot and FirstPowerOrbPickUp are left
        /// unchanged.
        /// </summary>
        public void Reset()
        {
            currentLevel = initialLevel;
            abaddonArmor = initialArmor;
            currentAmbushKills = 0;

            ResetTurrets();
            LoadTurretInfo();
            scores.Clear();

            FirstTutorialUndock = false;
            FirstTutorialGreenCollect = false;
            FirstTutorialTurretRepair = false;
            FirstTutorialTurretUpgrade = false;
            FirstTutorialAbaddonDefense = false;
            FirstTutorialAbaddonRepair = false;
            FirstTutorialGuardianPurchased = false;
            GameModeConvo = false;
            FirstTutorialTurretUpgradeTime = 999999;
            FirstTutorialAbaddonDockTime = 9999999;
        }

        /// <summary>
        /// Outside Story mode the cap is 5. In Story mode it rises from 1 at level 3 to 4 at level
        /// 7, and any other level gets 5.
        /// </summary>
        public int MaxTurretLevel()
        {
            if (gameMode == GameMode.Story)
            {
                if (currentLevel == 3)
                {
                    return 1;
                }
                else if (currentLevel == 4)
                {
                    return 2;
                }
                else if (currentLevel == 5)
                {
                    // Levels 5 and 6 share a cap of 3, so a turret at level 3 shows as fully
                    // upgraded in both.
                    return 3;
                }
                else if (currentLevel == 6)
                {
                    return 3;
                }
                else if (currentLevel == 7)
                {
                    return 4;
                }
                else
                {
                    return 5;
                }
            }
            else
            {
                return 5;
            }
        }

        /// <summary>
        /// Modes with no case here, such as Tutorial, get an empty string.
        /// </summary>
        public String GetModeDescription(GameMode mode)
        {
            switch (mode)
            {
                case GameMode.Story:
                    return "Destroy an Aurin outpost as fast as possible. \nDifficulty: Extreme!";
                case GameMode.Survival:
                    return "Defend Abaddon against an endless Aurin onslaught. \nDifficulty: Gradually Increasing";
                case GameMode.Intercept:
                    return "Destroy any Aurin transports passing through the system. \nDifficulty: Easy";
                case GameMode.Practice:
                    return "Discover the best strategies by spawning Aurin drones at your will.";
                case GameMode.Deathmatch:
                    return "Fight your fellow squadmates for bragging rights in a king of the hill type scenario.";
            }
            return "";
        }

        public void ResetTurrets()
        {
            for (int i = 0; i < abbaddonTurretInfo.Length; i++)
            {
                // Slot 2 is the only turret that starts at repair level 1.
                if (i == 2)
                {
                    AbaddonTurretInfo[i].RepairLevel = 1;
                }
                else
                {
                    AbaddonTurretInfo[i].RepairLevel = 0;
                }
            }
        }

        public void SetStoryModeTurrets()
        {
            // Story levels always begin with at least 500 armour.
            if(AbaddonArmor < 500)
            {
                abaddonArmor = 500;
            }
            // Level 1 clears every turret and level 2 sets a fixed layout. Levels 4 and above keep
            // whatever levels the turrets already have.
            if (currentLevel == 1)
            {
                for (int i = 0; i < abbaddonTurretInfo.Length; i++)
                {
                    AbaddonTurretInfo[i].RepairLevel = 0;
                }
            }
            else if (currentLevel == 2)
            {
                // Level 2 layout: slot 6 at 5, slot 9 at 4, slots 7 and 8 at 3, slots 4 and 5 at
                // 2, and slots 0 to 3 at 1.
                for (int i = 0; i < abbaddonTurretInfo.Length; i++)
                {
                    if(i == 6)
                    {
                        AbaddonTurretInfo[i].RepairLevel = 5;
                    }
                    else if(i == 9)
                    {
                        AbaddonTurretInfo[i].RepairLevel = 4;
                    }
                    else if (i == 7 || i == 8)
                    {
                        AbaddonTurretInfo[i].RepairLevel = 3;
                    }
                    else if (i == 4 || i == 5)
                    {
                        AbaddonTurretInfo[i].RepairLevel = 2;
                    }
                    else
                    {
                        AbaddonTurretInfo[i].RepairLevel = 1;
                    }
                }
            }
            // This is a separate if, not an else-if. Level 3 overrides the armour with 5750 even
            // after the 500 floor above.
            if (currentLevel == 3)
            {
                abaddonArmor = 5750;
                for (int i = 0; i < abbaddonTurretInfo.Length; i++)
                {
                    AbaddonTurretInfo[i].RepairLevel = 0;
                }
            }
        }

        /// <summary>
        /// Every slot starts at 1 except slot 6, which starts at 4.
        /// </summary>
        public void SetAssaultTurrets()
        {
            for (int i = 0; i < abbaddonTurretInfo.Length; i++)
            {
                if (i == 6)
                {
                    AbaddonTurretInfo[i].RepairLevel = 4;
                }
                else
                {
                    AbaddonTurretInfo[i].RepairLevel = 1;
                }
            }
        }

        /// <summary>
        /// Every slot is set to 5, which is the cap outside Story mode, so the repair menu offers
        /// no upgrades.
        /// </summary>
        public void SetVersusTurrets()
        {
            for (int i = 0; i < abbaddonTurretInfo.Length; i++)
            {
                AbaddonTurretInfo[i].RepairLevel = 5;
            }
        }

        /// <summary>
        /// Clears every slot to 0, the same result as Story level 1.
        /// </summary>
        public void SetPracticeTurrets()
        {
            for (int i = 0; i < abbaddonTurretInfo.Length; i++)
            {
                AbaddonTurretInfo[i].RepairLevel = 0;
            }
        }

        /// <summary>
        /// Result: slot 7 at 3, slots 4 and 5 at 1, and every other slot, slot 9 included, at 0.
        /// </summary>
        public void SetAmbushTurrets()
        {
            for (int i = 0; i < abbaddonTurretInfo.Length; i++)
            {
                if (i == 7)
                {
                    AbaddonTurretInfo[i].RepairLevel = 3;
                }
                else if (i == 9)
                {
                    AbaddonTurretInfo[i].RepairLevel = 0;
                }
                else if (i == 5 || i == 4)
                {
                    AbaddonTurretInfo[i].RepairLevel = 1;
                }
                else
                {
                    AbaddonTurretInfo[i].RepairLevel = 0;
                }
            }
        }

        /// <summary>
        /// Has an empty body, so the call in Reset leaves the levels set by ResetTurrets unchanged.
        /// </summary>
        public void LoadTurretInfo()
        {
        }
    }
}
