/*
 * Loads the level data for the current game mode and preloads the formations, ship and weapon
 * attributes and story conversations that spawning will need. It then places the gates, the player
 * base, the player ship and any enemy station once at level start. Each frame, Update recomputes a
 * millisecond timer from scene time. On the host, or when offline, it spawns enemy formations from
 * several timed sources (random gate spawns, supply runs, random non-gate spawns, scripted spawns,
 * practice requests and timed waves around the base), and in Deathmatch every peer drops money
 * orbs. The main spawn path, CreateFormation, expands a FormationData into a flat list of ship
 * types, makes the first ship the leader, rings the others around it with
 * RepositionShipsToFormation, and on a hosting session writes a formation packet. Calls must come
 * in order (constructor, LoadContent, InitialSpawn, then Update), because Update reads levelData,
 * the gates array and the spawn positions that those steps fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using SharedContent;
using System.IO;

namespace FunGame
{
    public class LevelManager
    {
        /// <summary>
        /// World-unit distance of each follower's first random offset from the spawn point, before
        /// RepositionShipsToFormation moves it onto a ring.
        /// </summary>
        int groupRadius = 500;
        /// <summary>
        /// Milliseconds of scene time. Update recomputes it from scene.Time each call instead of
        /// summing frame times, so every reader sees the same clock.
        /// </summary>
        int timer;

        /// <summary>
        /// Taken from RandomGateSpawnStartTime, but Update also uses it to hold back supply spawns
        /// and random non-gate spawns.
        /// </summary>
        int randomSpawnStartTime;
        /// <summary>
        /// Absolute timer value in milliseconds before which no random spawn may fire. Gate spawns
        /// and non-gate spawns both read and push it, so whichever fires delays the other. It
        /// starts at 0, so spawning is limited only by randomSpawnStartTime at first.
        /// </summary>
        int randomSpawnIntervalTime;
        /// <summary>
        /// Absolute timer value in milliseconds before which the next supply formation is held
        /// back. It is kept apart from the enemy interval so the two schedules do not block each
        /// other.
        /// </summary>
        int randomSupplySpawnIntervalTime;

        Random rand = new Random();

        /// <summary>
        /// Index-aligned with levelData.ScriptedSpawns and scriptedFormationStringList. Update
        /// removes the same index from all three so they stay aligned.
        /// </summary>
        List<SharedContent.FormationData> scriptedFormationDataList = new List<SharedContent.FormationData>();

        /// <summary>
        /// Formations picked in LoadContent for random spawns, index-aligned with
        /// formationStringList. Update picks an index below formationsToBeUsed from both lists at
        /// once.
        /// </summary>
        List<SharedContent.FormationData> formationDataList = new List<SharedContent.FormationData>();
        /// <summary>
        /// Supply formations in load order, index-aligned with formationSupplyStringList. Update
        /// selects from them modulo their count.
        /// </summary>
        List<SharedContent.FormationData> formationSupplyDataList = new List<SharedContent.FormationData>();

        /// <summary>
        /// Content names matching scriptedFormationDataList, sent in formation packets so peers can
        /// load the same asset.
        /// </summary>
        List<string> scriptedFormationStringList = new List<string>();

        /// <summary>
        /// Content names matching formationDataList entry for entry.
        /// </summary>
        List<string> formationStringList = new List<string>();
        List<string> formationSupplyStringList = new List<string>();

        /// <summary>
        /// Gate positions at the level's enemy start indexes, copied in InitialSpawn. Gate spawns
        /// index this modulo its count, so random gate spawns need at least one entry.
        /// </summary>
        List<Vector2> possibleSpawnPositions = new List<Vector2>();

        List<Grouping> groupings;
        /// <summary>
        /// Four slots filled by InitialSpawn from the level's static entities. Level data refers to
        /// them by index (supply start and end, enemy starts, base move target), and gates[1] is
        /// the fallback attack target when no better one exists.
        /// </summary>
        Ship[] gates;
        /// <summary>
        /// Replaced in LoadContent by the asset for the current game mode. Its name lists and
        /// scripted spawns are emptied as they are used.
        /// </summary>
        LevelData levelData = default(LevelData);
        Scene scene;

        PacketWriter writer;
        /// <summary>
        /// Set at the end of InitialSpawn so later calls return at once.
        /// </summary>
        public bool initialized = false;
        /// <summary>
        /// Number of random formations loaded. LoadContent clamps it to the available file names,
        /// and Update uses it as the exclusive upper bound when picking from formationDataList.
        /// </summary>
        int formationsToBeUsed;
        /// <summary>
        /// Created anew on each LoadContent call, so the LevelData loaded through it is a fresh
        /// instance and not one cached by a longer-lived content manager. That matters because
        /// LoadContent removes names from its lists.
        /// </summary>
        private ContentManager levelDataCM;
        
        //Campaign mode
        private const int greenCollectDelay = 20000;
        private const int turretRepairDelay = 14000;
        private const int communicationDelay = 13000;
        /// <summary>
        /// Rotation applied to every level-data position (static entities, base, station, scripted
        /// spawns and SpawnSpecificFormation), so the whole layout turns together. It is set in
        /// InitialSpawn.
        /// </summary>
        private float randomAngle;
        /// <summary>
        /// Incremented before it is used, so the first gate spawn takes possibleSpawnPositions[1 %
        /// Count]. With three positions the order is 1, 2, 0, 1, ...
        /// </summary>
        private int gateLocation = 0;
        /// <summary>
        /// Stays 0 except in Intercept or when CurrentLevel is 7, where it advances once per supply
        /// spawn to cycle start gates and supply formations.
        /// </summary>
        private int supplyGateLocation = 0;
        
        private const int numEnemySpawns = 4;
        /// <summary>
        /// Milliseconds between formations in the timed wave that StartSpawning begins.
        /// </summary>
        private const int spawnSubDelay = 4000;
        private const int lastCommDelay = 10000;
        private const int lastCommDelay2 = 5000;
        private const int MissDockDelay = 15000;
        private const int MissRepairDelay = 15000;

        //final 2 enemy spawns
        private const int numEnemySpawns2 = 12;
        private const int spawnSubDelay2 = 4000;
        /// <summary>
        /// Extra starting cash per remote gamer, given to the squad leader in InitialSpawn.
        /// </summary>
        private const int squadLeaderCash = 5000;
        /// <summary>
        /// Set by SetFlagForSpawning and cleared by SpawnPracticeFormation, so each request yields
        /// at most one practice formation.
        /// </summary>
        bool practiceSpawnFlag = false;

        private bool previousFirstUndock;
        private bool previousFirstGreenCollect;
        private bool previousFirstTurretRepair;
        private bool previousFirstTurretUpgrade;
        private bool previousFirstAbaddonDefense;
        private bool previousFirstAbaddonRepair;
        private bool previousFirstGuardianPurchase;
        private bool previousFinalEnemiesDestroyed;
        private bool finalEnemiesDestroyed;
        private bool previousTutorialFinished;
        private bool enemyDestroyedCommunication;
        private bool advancedTechniqueComm;
        private bool techniqueComm1;
        private int greenCollectTime;
        private int turretRepairTime;
        private int turretUpgradeTime;
        private int enemySpawnTime;
        private int enemySpawnTime2;
        private int enemySpawns;
        private int enemySpawns2;
        private int communicationTime;
        private int lastCommTime;
        private int lastCommTime2;
        private int missDockTime;
        private int missRepairTime;
        private bool turretHelpInitiated;
        private bool turretHelpInitiated2;
        /// <summary>
        /// Public flag that this class does not set itself.
        /// </summary>
        public bool TutorialFinished;
        private bool survivalCommunicationBooll;
        private bool survivalCommunicationBool2;

        /// <summary>
        /// Display labels for practice ship choices. The chosen index is stored in PracticeShips
        /// and passed to the spawner's practice formation lookup.
        /// </summary>
        public static string[] PracticeShipStringArray = { "Fighters", "Gunboats", "Frigates", "Destroyers", "Carriers/Destroyers", "All" };

        /// <summary>
        /// Seconds left until the Deathmatch orb spawn point moves. It starts at 0, so the host
        /// picks a point on its first Deathmatch update.
        /// </summary>
        double versusSpawnTimer = 0;
        Vector2 versusSpawnPoint = new Vector2();
        /// <summary>
        /// Seconds between spawn point moves in Deathmatch.
        /// </summary>
        const double versusChangeTime = 60;
        /// <summary>
        /// Starts of the Deathmatch docking windows in seconds, paired by index with
        /// VersusDockingEndTimes, giving windows 0–30, 120–150, 240–270, 360–390 and 480–510.
        /// </summary>
        public static double[] VersusDockingStarTimes = { 0, 120, 240, 360, 480 };
        public static double[] VersusDockingEndTimes = { 30, 150, 270, 390, 510 };
        
        /// <summary>
        /// Seconds left until the next money orb. It starts at 0, so the first Deathmatch update
        /// drops one.
        /// </summary>
        double versusSpawnTimerOrb = 0;
        /// <summary>
        /// Orb interval in seconds, shortened in Update each time VersusSpawnIndex grows.
        /// </summary>
        double versusChangeTimeOrb = 0.75;
        /// <summary>
        /// Count of spawn point moves so far; the orb interval shrinks as it rises.
        /// </summary>
        public int VersusSpawnIndex = 0;
        float versusTimer = 0;

        public bool Initialized { get { return initialized; } }
        /// <summary>
        /// Same clock as CurrentTime, as a TimeSpan.
        /// </summary>
        public TimeSpan Time { get { return TimeSpan.FromMilliseconds(timer); } }

        /// <summary>
        /// Outside Deathmatch docking is always allowed. In Deathmatch, whole elapsed seconds
        /// (integer division of timer) must fall in one of the five half-open windows: timer 149999
        /// gives 149, inside 120–150, while 150000 gives 150, outside. After 510 seconds no window
        /// matches.
        /// </summary>
        public bool VersusDockingAllowed
        {
            get
            {
                if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
                {
                    // The bound 5 matches the length of both docking arrays.
                    for (int i = 0; i < 5; i++)
                    {
                        if (timer/1000 >= VersusDockingStarTimes[i] && timer/1000 < VersusDockingEndTimes[i]) { return true; }
                    }
                    return false;
                }
                else { return true; }
            }
        }

        /// <summary>
        /// Index into PracticeShipStringArray, passed to GetPracticeFormation to narrow practice
        /// spawns.
        /// </summary>
        public int PracticeShips;

        public Ship[] Gates { get { return gates; } }

        public int NumberOfSpawns { get { return groupings.Count; } }

        //random
        EnemySpawner randomSpawner;
        /// <summary>
        /// Alive between StartSpawning and spawnTime. Update sets it to Dead once timer passes
        /// spawnTime.
        /// </summary>
        public SpawnState SpawnState;
        /// <summary>
        /// Absolute timer value in milliseconds at which the timed wave ends.
        /// </summary>
        int spawnTime;

        public Vector2 VersusSpawnPoint { get { return versusSpawnPoint; } set { versusSpawnPoint = value; } }
        public int CurrentTime { get { return timer; } }

        /// <summary>
        /// Builds only empty state. LoadContent and InitialSpawn must run before Update, which
        /// reads levelData, gates and the spawn lists.
        /// </summary>
        public LevelManager(Scene _scene, PacketWriter _packetWriter)
        {
            timer = 0;
            groupings = new List<Grouping>();
            // Always four gate slots, matching the loop bound in InitialSpawn.
            gates = new Ship[4];
            scene = _scene;
            writer = _packetWriter;
        }

        /// <summary>
        /// Picks the level asset by game mode, then preloads everything the spawn paths will load
        /// later, so spawning finds it already in the content cache. If the game mode matches none
        /// of the branches, levelData keeps its default value.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            levelDataCM = new ContentManager(scene.Game.Services, "Content");

            if (scene.LocalGameData.GameMode == GameMode.Story)
            {
                // The increment comes before any use, so a story game at CurrentLevel 2 becomes
                // level 3. It loads "Levels/Level3" and adds RecentCashInjections times
                // CashArray[2]. Each call advances the level again.
                scene.LocalGameData.CurrentLevel++;
                scene.LocalPlayerData.LoadStoryModeAttributes(content, scene.LocalGameData.CurrentLevel);
                scene.LocalPlayerData.CurrentCash += scene.LocalPlayerData.RecentCashInjections * PlayerData.CashArray[scene.LocalGameData.CurrentLevel-1];

                String levelString;
                levelString = "Levels/Level";
                levelString += scene.LocalGameData.CurrentLevel.ToString();

                levelData = levelDataCM.Load<LevelData>(levelString);
                BuyLists.LoadStoryModeLists(scene.LocalGameData.CurrentLevel, content);
            }
            else if (scene.LocalGameData.GameMode == GameMode.Assault)
            {
                levelData = levelDataCM.Load<LevelData>("Levels/Assault");
                BuyLists.LoadStoryModeLists(69, content);
            }
            else if (scene.LocalGameData.GameMode == GameMode.Practice || scene.LocalGameData.GameMode == GameMode.Deathmatch)
            {
                levelData = levelDataCM.Load<LevelData>("Levels/Practice");
                BuyLists.LoadStoryModeLists(69, content);
            }
            else if (scene.LocalGameData.GameMode == GameMode.Survival)
            {
                levelData = levelDataCM.Load<LevelData>("Levels/Survival");
                BuyLists.LoadStoryModeLists(69, content);
            }
            else if (scene.LocalGameData.GameMode == GameMode.Tutorial)
            {
                levelData = levelDataCM.Load<LevelData>("Levels/Tutorial");
                BuyLists.LoadStoryModeLists(69, content);
            }

            else if (scene.LocalGameData.GameMode == GameMode.Intercept)
            {
                levelData = levelDataCM.Load<LevelData>("Levels/Ambush");
                BuyLists.LoadStoryModeLists(69, content);
            }

            // The random non-gate spawner gets its own start time, separate from the gate spawn
            // start time read next.
            randomSpawner = new EnemySpawner(levelData.RandomNonGateSpawnStartTime);

            randomSpawnStartTime = levelData.RandomGateSpawnStartTime;

            formationsToBeUsed = levelData.FormationsToBeUsed;

            // Clamps the count so the selection loop cannot ask for more distinct names than
            // exist.
            if (levelData.PossibleFormationFileNames.Count < formationsToBeUsed) { formationsToBeUsed = levelData.PossibleFormationFileNames.Count; }

            // Chooses formationsToBeUsed distinct names at random. The random value is just under
            // Count and truncated to 0..Count-1, and the chosen name is removed afterwards. For
            // example, with 5 names and 3 to use, the picks come from 5, then 4, then 3 names. The
            // loop counter only sets how many picks are made.
            for (int i = formationsToBeUsed - 1; i >= 0; i--)
            {
                double fIndex = RandomMath.RandomBetween(0.0f, (float)levelData.PossibleFormationFileNames.Count - 0.00001f);

                String formationString = "Formations/" + levelData.PossibleFormationFileNames[(int)fIndex];

                FormationData formationData = content.Load<FormationData>(formationString);

                // Loads each ship type's attributes and both of its weapons now, so later spawns
                // of this formation read them from the content cache.
                foreach (ShipType shipType in formationData.ShipTypes)
                {
                    ShipAttributes shipAtt = content.Load<ShipAttributes>(ShipHelper.GetShipString(shipType));
                    content.Load<WeaponAttributes>(shipAtt.TurretName);
                    content.Load<WeaponAttributes>(shipAtt.GunName);
                }
                
                formationDataList.Add(formationData);                
                formationStringList.Add(formationString);

                levelData.PossibleFormationFileNames.Remove(levelData.PossibleFormationFileNames[(int)fIndex]);
            }

            // Loads one formation per scripted spawn in the same order, which keeps the scripted
            // lists index-aligned with levelData.ScriptedSpawns.
            for (int i = 0; i < levelData.ScriptedSpawns.Count; i++)
            {
                string formationString = "Formations/" + levelData.ScriptedSpawns[i].FormationFileName;

                FormationData formationData = content.Load<FormationData>(formationString);

                foreach (ShipType shipType in formationData.ShipTypes)
                {
                    ShipAttributes shipAtt = content.Load<ShipAttributes>(ShipHelper.GetShipString(shipType));
                    content.Load<WeaponAttributes>(shipAtt.TurretName);
                    content.Load<WeaponAttributes>(shipAtt.GunName);
                }

                scriptedFormationDataList.Add(formationData);
                scriptedFormationStringList.Add(formationString);
            }

            // Loaded into Scene.content, the manager that SpawnSpecificFormation,
            // SpawnCarrierFormation and CreateEscortFormation load formations from.
            Scene.content.Load<FormationData>("Formations/EscortFormation1");
            Scene.content.Load<FormationData>("Formations/EscortFormation2");
            Scene.content.Load<ShipAttributes>("EnemyFighterRocket2e");
            Scene.content.Load<ShipAttributes>("EnemyFighterBeam2e");
            Scene.content.Load<ShipAttributes>("EnemyFighterSeeker2e");

            // Takes the first SupplyFormationsToBeUsed names, last to first. With 3, names at
            // indexes 2, 1 and 0 are loaded, so formationSupplyDataList[0] holds index 2.
            for (int i = levelData.SupplyFormationsToBeUsed - 1; i >= 0; i--)
            {
                string formationString = "Formations/" + levelData.PossibleSupplyFormationFileNames[i];

                FormationData formationData = content.Load<FormationData>(formationString);

                foreach (ShipType shipType in formationData.ShipTypes)
                {
                    ShipAttributes shipAtt = content.Load<ShipAttributes>(ShipHelper.GetShipString(shipType));
                    content.Load<WeaponAttributes>(shipAtt.TurretName);
                    content.Load<WeaponAttributes>(shipAtt.GunName);
                }

                formationSupplyDataList.Add(formationData);
                formationSupplyStringList.Add(formationString);

                levelData.PossibleSupplyFormationFileNames.Remove(formationString);
            }

            // The spawner loads its own content only when the level enables random non-gate
            // spawns.
            if (levelData.RandomNonGateSpawns)
            {
                randomSpawner.LoadContent(content, scene.LocalGameData.GameMode);
            }

            // CurrentLevel has already been incremented here, so this is the second story level
            // after the increment.
            if (scene.LocalGameData.CurrentLevel == 2 && scene.LocalGameData.GameMode == GameMode.Story)
            {
                String formationString = "Formations/AlienFormation";

                FormationData formationData = content.Load<FormationData>(formationString);

                foreach (ShipType shipType in formationData.ShipTypes)
                {
                    ShipAttributes shipAtt = content.Load<ShipAttributes>(ShipHelper.GetShipString(shipType));
                    content.Load<WeaponAttributes>(shipAtt.TurretName);
                    content.Load<WeaponAttributes>(shipAtt.GunName);
                }
            }
            // Conversation assets are numbered one lower than CurrentLevel: level 1 preloads the
            // Level0_ set, level 2 the Level1_ set, and so on through level 8 with the Level7_
            // set.
            if (scene.LocalGameData.GameMode == GameMode.Story)
            {
                if (scene.LocalGameData.CurrentLevel == 1)
                {
                    content.Load<Conversation>("Conversations/Level0_1" );
                    content.Load<Conversation>("Conversations/Level0_1_1");
                    content.Load<Conversation>("Conversations/Level0_2" );
                    content.Load<Conversation>("Conversations/Level0_3" );
                    content.Load<Conversation>("Conversations/Level0_4" );
                    content.Load<Conversation>("Conversations/Level0_5" );
                    content.Load<Conversation>("Conversations/Level0_6" );
                    content.Load<Conversation>("Conversations/Level0_7" );
                    content.Load<Conversation>("Conversations/Level0_8" );
                    content.Load<Conversation>("Conversations/Level0_9" );
                    content.Load<Conversation>("Conversations/Level0_10" );
                    content.Load<Conversation>("Conversations/Level0_11");
                    content.Load<Conversation>("Conversations/Level0_11_1");
                    content.Load<Conversation>("Conversations/Level0_12");
                    content.Load<Conversation>("Conversations/Level0_13" );
                    content.Load<Conversation>("Conversations/Level0_Abaddon");
                    content.Load<Conversation>("Conversations/Level0_Strafe" );
                    content.Load<Conversation>("Conversations/Level0_Beam");
                    content.Load<Conversation>("Conversations/Level0_Valk");
                }
                if (scene.LocalGameData.CurrentLevel == 2)
                {
                    content.Load<Conversation>("Conversations/Level1_1");
                    content.Load<Conversation>("Conversations/Level1_2");
                    content.Load<Conversation>("Conversations/Level1_3");
                    content.Load<Conversation>("Conversations/Level1_4");
                    content.Load<Conversation>("Conversations/Level1_5");
                    content.Load<Conversation>("Conversations/Level1_6");
                    content.Load<Conversation>("Conversations/Level1_Death");
                    content.Load<Conversation>("Conversations/Level1_Afterburner");
                    content.Load<Conversation>("Conversations/Level1_invuln");
                    content.Load<Conversation>("Conversations/Level1_PowerOrb");
                    content.Load<Conversation>("Conversations/Level1_SensorAmplifier");
                    content.Load<Conversation>("Conversations/Level1_Station");
                    content.Load<Conversation>("Conversations/Level1_GreenMatter");
                }
                if (scene.LocalGameData.CurrentLevel == 3)
                {
                    content.Load<Conversation>("Conversations/Level2_1");
                    content.Load<Conversation>("Conversations/Level2_2");
                    content.Load<Conversation>("Conversations/Level2_3");
                    content.Load<Conversation>("Conversations/Level2_3_1");
                    content.Load<Conversation>("Conversations/Level2_4");
                    content.Load<Conversation>("Conversations/Level2_5");
                }
                if (scene.LocalGameData.CurrentLevel == 4)
                {
                    content.Load<Conversation>("Conversations/Level3_1");
                    content.Load<Conversation>("Conversations/Level3_2");
                    content.Load<Conversation>("Conversations/Level3_S1");
                    content.Load<Conversation>("Conversations/Level3_S2");
                    content.Load<Conversation>("Conversations/Level3_S3");
                }
                if (scene.LocalGameData.CurrentLevel == 5)
                {
                    content.Load<Conversation>("Conversations/Level4_1");
                    content.Load<Conversation>("Conversations/Level4_2");
                    content.Load<Conversation>("Conversations/Level4_3");
                }
                if (scene.LocalGameData.CurrentLevel == 6)
                {
                    content.Load<Conversation>("Conversations/Level5_1");
                    content.Load<Conversation>("Conversations/Level5_1_2");
                    content.Load<Conversation>("Conversations/Level5_2");
                    content.Load<Conversation>("Conversations/Level5_3");
                }
                if (scene.LocalGameData.CurrentLevel == 7)
                {
                    content.Load<Conversation>("Conversations/Level6_1");
                    content.Load<Conversation>("Conversations/Level6_2");
                    content.Load<Conversation>("Conversations/Level6_3");
                    content.Load<Conversation>("Conversations/Level6_Escape1");
                    content.Load<Conversation>("Conversations/Level6_Escape2");
                    content.Load<Conversation>("Conversations/Level6_Escape3");
                }
                if (scene.LocalGameData.CurrentLevel == 8)
                {
                    content.Load<Conversation>("Conversations/Level7_1");
                    content.Load<Conversation>("Conversations/Level7_1_2");
                    content.Load<Conversation>("Conversations/Level7_2");
                    content.Load<Conversation>("Conversations/Level7_3");
                    content.Load<Conversation>("Conversations/Level7_4");
                    content.Load<Conversation>("Conversations/Level7_5");
                }
            }
        }

        int survivalCommunicationTime1 = 120000;
        int survivalCommunicationTime2 = 240000;

        /// <summary>
        /// Expands the formation into one ship type per ship, grouped by type in ShipTypes order.
        /// ShipTypes [A, B] with counts [1, 3] gives A, B, B, B, and A becomes the leader. Only a
        /// hosting session writes a packet with the content string; a null session writes none.
        /// </summary>
        public void CreateFormation(SharedContent.FormationData spawnFormation, string formationString, Vector2 position, bool isSupply, NetworkSession networkSession)
        {
            Grouping formationGroup = new Grouping();
            
            for (int i = 0; i < spawnFormation.ShipTypes.Count; i++)
            {
                for (int j = 0; j < spawnFormation.NumberOfEachShipType[i]; j++)
                {
                    formationGroup.EnemyNames.Add(spawnFormation.ShipTypes[i]);
                }
            }

            Formation newForm = SpawnScriptedGrouping(formationGroup, position, isSupply);
            if (networkSession != null && networkSession.IsHost) { scene.WriteFormationPacket(formationString, position, isSupply, newForm); }
        }

        /// <summary>
        /// Same expansion as CreateFormation, but spawns through SpawnScriptedGroupingNoWarp.
        /// </summary>
        public void CreateFormationNoWarp(SharedContent.FormationData spawnFormation, string formationString, Vector2 position, bool isSupply, NetworkSession networkSession)
        {
            Grouping formationGroup = new Grouping();

            for (int i = 0; i < spawnFormation.ShipTypes.Count; i++)
            {
                for (int j = 0; j < spawnFormation.NumberOfEachShipType[i]; j++)
                {
                    formationGroup.EnemyNames.Add(spawnFormation.ShipTypes[i]);
                }
            }

            Formation newForm = SpawnScriptedGroupingNoWarp(formationGroup, position, isSupply);
            if (networkSession != null && networkSession.IsHost) { scene.WriteFormationPacket(formationString, position, isSupply, newForm); }
        }

        /// <summary>
        /// Runs on every peer, but enemy spawning happens only on the host or offline. Deathmatch
        /// orb drops at the end run outside that check, so each peer adds its own orbs.
        /// </summary>
        public void Update(int elapsedTime, Communications communications, NetworkSession networkSession)
        {
            //update timers and random spawner, regardless of host or non-host
            timer = (int)(scene.Time * 1000);
            // The spawner is advanced with the shared timer on every peer.
            randomSpawner.Update(timer);

            // A null session means offline play, which spawns like a host.
            if (networkSession == null || networkSession.IsHost)
            {
                //Versus Mode Update
                if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
                {
                    //Every so often change a spawning point that the orbs spawn around (will be driven by time and all ships will move to this new spawn point)
                    versusSpawnTimer -= scene.GameTime.ElapsedGameTime.TotalSeconds;
                    // Picks a new point at a random direction and a distance between 10000 and
                    // 40000 from the origin (40000 times 0.25 to 1). Raising VersusSpawnIndex also
                    // shortens the orb interval below.
                    if (versusSpawnTimer <= 0)
                    {
                        VersusSpawnIndex++;
                        VersusSpawnPoint = RandomMath.RandomDirection() * 40000 * RandomMath.RandomBetween(0.25f, 1);
                        versusSpawnTimer = versusChangeTime;
                    }
                }

                // Gates all three random spawn sources: gate, supply and non-gate.
                if (scene.TriggerSystem.AllowRandomSpawns(scene))
                {
                    // A gate spawn needs the start time passed, the shared interval expired, at
                    // least one loaded formation, and gate spawns enabled for the level.
                    if (timer > randomSpawnStartTime && timer > randomSpawnIntervalTime && formationsToBeUsed > 0 && levelData.RandomGateSpawns)
                    {
                        SharedContent.FormationData spawnFormation = null;
                        String formationString = "";
                        
                        // Truncating a value from 0.00001 to formationsToBeUsed - 0.00001 gives an
                        // index from 0 to formationsToBeUsed - 1. With one formation it is always
                        // 0.
                        double fIndex = RandomMath.RandomBetween(0.00001f, (float)formationsToBeUsed - 0.00001f);
                        
                        spawnFormation = formationDataList[(int)fIndex];
                        formationString = formationStringList[(int)fIndex];
                        
                        gateLocation++;

                        Vector2 spawnLocation = possibleSpawnPositions[gateLocation % possibleSpawnPositions.Count];

                        CreateFormation(spawnFormation, formationString, spawnLocation, false, networkSession);

                        // The wait is the formation value divided by the base rate plus the timer
                        // over SpawnValueSecondsPerIncrease, in seconds, then scaled to
                        // milliseconds. Value 300 at rate 100 with no increase gives 3000 ms.
                        // Because timer is in milliseconds, the rate grows by one for each
                        // SpawnValueSecondsPerIncrease milliseconds of play, so later gaps shrink.
                        randomSpawnIntervalTime = timer + (int)((float)spawnFormation.FormationValue / ((float)levelData.SpawnValuePerSecond + timer/levelData.SpawnValueSecondsPerIncrease) * 1000);
                    }

                    // Supply runs need at least one supply start index. formationSupplyDataList
                    // must also be non-empty for the modulo pick below.
                    if (timer > randomSpawnStartTime && timer > randomSupplySpawnIntervalTime && levelData.SupplyStartIndexes.Count > 0)
                    {
                        SharedContent.FormationData spawnFormation = null;

                        String formationString = "";

                        // Only Intercept or CurrentLevel 7 cycle through start gates and supply
                        // formations. Everywhere else both picks stay at index 0.
                        if (scene.LocalGameData.GameMode == GameMode.Intercept || scene.LocalGameData.CurrentLevel == 7) supplyGateLocation++;
                        else supplyGateLocation = 0;
                        
                        int gateIndex = supplyGateLocation % levelData.SupplyStartIndexes.Count;

                        // Uses the gate's position at spawn time, not a position captured at level
                        // start.
                        Vector2 spawnLocation = Gates[levelData.SupplyStartIndexes[gateIndex]].K.position;
                                            
                        spawnFormation = formationSupplyDataList[(supplyGateLocation) % formationSupplyDataList.Count];
                        formationString = formationSupplyStringList[(supplyGateLocation) % formationSupplyDataList.Count];
                        
                        CreateFormation(spawnFormation, formationString, spawnLocation, true, networkSession);

                        // The wait is value / rate seconds, converted to milliseconds before the
                        // int cast: value 250 at rate 100 gives 2500 ms.
                        // The level's increase rate does not apply here.
                        randomSupplySpawnIntervalTime = timer + (int)((float)spawnFormation.FormationValue / (float)levelData.SpawnValuePerSecond * 1000);
                    }

                    // Shares randomSpawnIntervalTime with gate spawns. A gate spawn with a
                    // positive formation value has already moved the interval past timer this
                    // frame, so both sources cannot fire in the same update.
                    if (timer > randomSpawnStartTime && timer > randomSpawnIntervalTime && levelData.RandomNonGateSpawns && timer > levelData.RandomNonGateSpawnStartTime && scene.TriggerSystem.AllowRandomSpawns(scene))
                    {
                        float outputInnerRadius = -1;
                        SpawnData? formationData = null;

                        // Practice narrows the pick by PracticeShips. Other modes draw any random
                        // formation from the spawner.
                        if (scene.LocalGameData.GameMode != GameMode.Practice) { formationData = randomSpawner.GetRandomFormation(out outputInnerRadius); }
                        else { formationData = randomSpawner.GetPracticeFormation(out outputInnerRadius, PracticeShips); }

                        // When the spawner offers nothing, the interval is not advanced, so the
                        // check repeats on the next update.
                        if (formationData != null)
                        {
                            SpawnData spawnData = (SpawnData)formationData;

                            FormationData spawnFormation = spawnData.Data;
                            String formationString = spawnData.contentString;

                            // Places the formation at a random direction on a circle of the
                            // spawner's inner radius around the world origin.
                            Vector2 enemyPos = RandomMath.RandomDirection();
                            enemyPos *= outputInnerRadius;

                            // Intercept ignores the random circle and always uses the first enemy
                            // start gate.
                            if (scene.LocalGameData.GameMode == GameMode.Intercept)
                                enemyPos = possibleSpawnPositions[0];


                            CreateFormation(spawnFormation, formationString, enemyPos, false, networkSession);

                            float multiplier = 1;

                            // Networked Survival with more than one gamer multiplies the base rate
                            // by 2.5. Value 250 at rate 100 with no increase gives 2500 ms solo
                            // and 1000 ms with others.
                            if (scene.LocalGameData.GameMode == GameMode.Survival)
                                if (scene.NetworkSession != null)
                                    if (scene.NetworkSession.AllGamers.Count > 1)
                                        multiplier = 2.5f;

                            randomSpawnIntervalTime = timer + (int)((float)spawnFormation.FormationValue / ((float)levelData.SpawnValuePerSecond * multiplier + timer / levelData.SpawnValueSecondsPerIncrease) * 1000);
                        }
                    }
                }

                // At most one due scripted spawn is handled per update, because of the break.
                // Removing it from levelData and both parallel lists at the same index keeps them
                // aligned, and the break stops the loop before the shifted indexes are visited.
                for (int i = 0; i < levelData.ScriptedSpawns.Count; i++)
                {
                    ScriptedSpawn scriptedSpawn = levelData.ScriptedSpawns[i];

                    if (timer > scriptedSpawn.Time)
                    {
                        // Spawns scheduled no later than scene.HostTransferTime (seconds, scaled
                        // here to milliseconds) are removed without being created. Only later ones
                        // spawn on this machine.
                        if (scriptedSpawn.Time > scene.HostTransferTime*1000)
                        {
                            // Scripted positions are rotated by the level angle, like the static
                            // entities placed in InitialSpawn.
                            Vector2 spawnLocation = Extensions.Rotate(scriptedSpawn.Position, randomAngle);                            
                            CreateFormation(scriptedFormationDataList[i], scriptedFormationStringList[i], spawnLocation, scriptedSpawn.IsSupply, networkSession);
                        }

                        levelData.ScriptedSpawns.Remove(scriptedSpawn);
                        scriptedFormationDataList.RemoveAt(i);
                        scriptedFormationStringList.RemoveAt(i);
                        break;
                    }
                }

                
                switch (scene.LocalGameData.GameMode)
                {
                    case GameMode.Practice:
                        // Handles at most one SetFlagForSpawning request per update, since
                        // SpawnPracticeFormation clears the flag.
                        if (practiceSpawnFlag) { SpawnPracticeFormation(); }
                        break;
                }
                
                    // Timed wave. While Alive and before spawnTime, one random formation spawns
                    // 14000 units from the base every spawnSubDelay ms. StartSpawning(20000) at
                    // timer 10000 fires at about 10000, 14000, 18000, 22000 and 26000, then turns
                    // Dead once timer reaches 30000.
                    if (SpawnState == SpawnState.Alive)
                    {
                        if (timer < spawnTime)
                        {
                            if ( timer > enemySpawnTime)
                            {
                                SharedContent.FormationData spawnFormation = null;
                                String formationString = "";

                                // Reads formationDataList like gate spawns, so it relies on
                                // formationsToBeUsed being above zero.
                                double fIndex = RandomMath.RandomBetween(0.00001f, (float)formationsToBeUsed - 0.00001f);

                                spawnFormation = formationDataList[(int)fIndex];
                                formationString = formationStringList[(int)fIndex];

                                Vector2 spawnLocation = RandomMath.RandomDirection();
                                spawnLocation *= 14000;
                                spawnLocation += scene.PlayerBase.Ship.K.position;

                                // Passes a null session, so no formation packet is written for
                                // wave spawns even on a host.
                                CreateFormation(spawnFormation, formationString, spawnLocation, false, null);

                                enemySpawnTime = timer + spawnSubDelay;
                            }
                        }
                        else
                        {
                            SpawnState = SpawnState.Dead;
                        }
                        
                    }
            }

            if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
            {

                        //Randomly spawn orbs around this point as well (drive by deltatime, and they will eventually become closer together)
                if (VersusSpawnIndex != 0) { versusChangeTimeOrb = 0.75 * Math.Pow(0.8, VersusSpawnIndex); }
                versusSpawnTimerOrb -= scene.GameTime.ElapsedGameTime.TotalSeconds;
                if (versusSpawnTimerOrb <= 0)
                {
                    // Each orb lands within 4000 units of the current spawn point, at a random
                    // direction and distance.
                    Vector2 newPos = VersusSpawnPoint + RandomMath.RandomDirection() * 4000 * RandomMath.RandomBetween(0.00f, 1); ;
                    MoneyOrb newOrb = scene.AddMoneyOrb(200);
                    newOrb.K.position = newPos;
                    newOrb.Scale = 2f;
                    versusSpawnTimerOrb = versusChangeTimeOrb;
                }


            }
        }

        /// <summary>
        /// Positions are given in unrotated level coordinates and turned by the level angle here,
        /// so they line up with the rotated layout. A packet is sent only when hosting.
        /// </summary>
        public void SpawnSpecificFormation(string formationString, Vector2 position)
        {
            SharedContent.FormationData spawnFormation = Scene.content.Load<SharedContent.FormationData>(formationString);

            CreateFormation(spawnFormation, formationString, Extensions.Rotate(position, randomAngle), false, scene.NetworkSession);
        }

        /// <summary>
        /// Acts only in story level 5 when exactly one enemy ship is left, its attribute name
        /// contains "Carrier", and it is not warping. It then launches a fighter formation from the
        /// carrier's position without the warp-in variant.
        /// </summary>
        public void SpawnCarrierFormation()
        {
            if (scene.LocalGameData.CurrentLevel == 5 && scene.LocalGameData.GameMode == GameMode.Story)
            {
                if (scene.EnemyShips.Count == 1)
                {
                    if (scene.EnemyShips[0].Attributes.Name.Contains("Carrier"))
                    {
                        if (!scene.EnemyShips[0].IsWarping)
                        {
                            String formationString = "Formations/8FightersComboFormation2";
                            Vector2 position = scene.EnemyShips[0].K.position;

                            SharedContent.FormationData spawnFormation = Scene.content.Load<SharedContent.FormationData>(formationString);

                            CreateFormationNoWarp(spawnFormation, formationString, position, false, scene.NetworkSession);
                        }
                    }
                }
            }
            
        }
        
        /// <summary>
        /// Adds escorts to the carrier's existing formation instead of creating a new one. They
        /// follow the formation's leader, and SetShipsReturned runs on that formation before they
        /// join. The packet includes the carrier ship so peers can attach the escorts to the same
        /// formation.
        /// </summary>
        public void CreateEscortFormation(Enemy carrier, string formationString)
        {
            Vector2 position = carrier.Ship.K.position;

            NetworkSession networkSession = scene.NetworkSession;            

            SharedContent.FormationData spawnFormation = Scene.content.Load<SharedContent.FormationData>(formationString);
            Grouping formationGroup = new Grouping();

            for (int i = 0; i < spawnFormation.ShipTypes.Count; i++)
            {
                for (int j = 0; j < spawnFormation.NumberOfEachShipType[i]; j++)
                {
                    formationGroup.EnemyNames.Add(spawnFormation.ShipTypes[i]);
                }
            }

            carrier.Formation.SetShipsReturned();

            SpawnEscortGroupingNoWarp(formationGroup, position, false, carrier.Formation);

            if (networkSession != null && networkSession.IsHost) { scene.WriteEscortFormationPacket(formationString, position, false, carrier.Formation, carrier.Ship); }
        }
        
        /// <summary>
        /// Starts a timed wave lasting the given milliseconds from the current timer; Update ends
        /// it once timer passes that point.
        /// </summary>
        public void StartSpawning(int milliseconds)
        {
            SpawnState = SpawnState.Alive;
            spawnTime = timer + milliseconds;
        }

        /// <summary>
        /// Makes the first ship the leader and gives every later ship a Formation target on that
        /// leader. Followers start at random offsets and are then ringed around the spawn point. If
        /// the pool drops to five or fewer free ships, the method returns the formation as built so
        /// far. That skips the repositioning, so ships already added keep their offsets.
        /// </summary>
        public Formation SpawnScriptedGrouping(Grouping group, Vector2 groupingSpawnPoint, bool supply)
        {
            int index = 0;
            Ship leader = null;
            Formation newFormation = scene.AddFormation();


            List<Ship> otherShips = new List<Ship>();
            foreach (ShipType shipName in group.EnemyNames)
            {
                // Keeps at least five pool slots free; a formation is cut short rather than
                // emptying the pool.
                if (scene.ShipPool.AvailableCount <= 5) { return newFormation; }
                
                double angle = rand.NextDouble() * 2 * Math.PI;
                Vector2 offset = AngleHelper.ToVector(angle);
                offset *= groupRadius;

        Target newTarget = new Target();

                // Leader target: a supply run moves to the supply end gate. Otherwise the leader
                // attacks: the nearest friendly in story level 6, else the player base if intact,
                // else the first friendly ship, else gates[1].
                if (index == 0)
                {
                    if (supply)
                    {
                        newTarget.TargetType = TargetType.Move;
                        newTarget.Ship = gates[levelData.SupplyEndIndex];
                    }
                    else
                    {
                        newTarget.TargetType = TargetType.Attack;

                        if (scene.LocalGameData.GameMode == GameMode.Story && scene.LocalGameData.CurrentLevel == 6)
                        {
                            // Start value for the nearest-friendly search. Any friendly within
                            // this distance can become the closest.
                            float minimum = 100000000;
                            Ship closest = null;

                            foreach (Ship ally in scene.FriendlyShips)
                            {
                                float dist = Vector2.Distance(ally.K.position, groupingSpawnPoint);

                                if (dist < minimum)
                                {
                                    minimum = dist;
                                    closest = ally;
                                }
                            }

                            // A closest ally marked Removable is not used as the target, and the
                            // attack goes to gates[1] instead.
                            if (closest != null && !closest.Removable)
                            {
                                newTarget.Ship = closest;
                            }
                            else
                            {
                                newTarget.Ship = gates[1];
                            }
                        }
                        else
                        {
                            if (!scene.PlayerBase.Destroyed)
                            {
                                newTarget.Ship = scene.PlayerBase.Ship;
                            }
                            else if (scene.FriendlyShips.Count > 0) { newTarget.Ship = scene.FriendlyShips[0]; }
                            else { newTarget.Ship = gates[1]; }
                        }
                    }
                    
                    leader = scene.AddEnemyLocal(groupingSpawnPoint, shipName, newTarget, newFormation, true, true).Ship;
                    // Turns the leader to face its target as it appears.
                    leader.K.rotation = (float)AngleHelper.GetAngle(newTarget.Ship.K.position - leader.K.position);

                    // Warp effects for the leader are added here. Followers get theirs in
                    // RepositionShipsToFormation, after they reach their ring positions.
                    scene.AddShockwave(leader.K.position, leader.Attributes.CollisionRadius * 5, 0, EntityType.ENEMY_TYPE, leader.NetType, leader.NetworkID, Color.White, true, false);
                    scene.AddWarpBubble(leader.K.position, leader.Attributes.CollisionRadius, (int)leader.Attributes.SizeType + 1);
                }
                else
                {
                    newTarget.TargetType = TargetType.Formation;
                    newTarget.Ship = leader;

                    Ship newShip = scene.AddEnemyLocal(  groupingSpawnPoint + offset,
                                                    shipName,
                                                    newTarget, 
                                                    newFormation,
                                                    false, true).Ship;
                    otherShips.Add(newShip);
                }

                index++;
            }

            // Reads leader.Attributes, so this line assumes the leader was created above.
            RepositionShipsToFormation(otherShips, groupingSpawnPoint, leader.Attributes.CollisionRadius);

            return newFormation;
        }

        /// <summary>
        /// Same targeting and layout as SpawnScriptedGrouping, but passes false as AddEnemyLocal's
        /// last argument and does not turn the leader toward its target.
        /// </summary>
        public Formation SpawnScriptedGroupingNoWarp(Grouping group, Vector2 groupingSpawnPoint, bool supply)
        {
            int index = 0;
            Ship leader = null;
            Formation newFormation = scene.AddFormation();


            List<Ship> otherShips = new List<Ship>();
            foreach (ShipType shipName in group.EnemyNames)
            {
                if (scene.ShipPool.AvailableCount <= 5) { return newFormation; }

                double angle = rand.NextDouble() * 2 * Math.PI;
                Vector2 offset = AngleHelper.ToVector(angle);
                offset *= groupRadius;

                Target newTarget = new Target();

                if (index == 0)
                {
                    if (supply)
                    {
                        newTarget.TargetType = TargetType.Move;
                        newTarget.Ship = gates[levelData.SupplyEndIndex];
                    }
                    else
                    {
                        newTarget.TargetType = TargetType.Attack;

                        if (scene.LocalGameData.GameMode == GameMode.Story && scene.LocalGameData.CurrentLevel == 6)
                        {
                            float minimum = 100000000;
                            Ship closest = null;

                            foreach (Ship ally in scene.FriendlyShips)
                            {
                                float dist = Vector2.Distance(ally.K.position, groupingSpawnPoint);

                                if (dist < minimum)
                                {
                                    minimum = dist;
                                    closest = ally;
                                }
                            }

                            if (closest != null && !closest.Removable)
                            {
                                newTarget.Ship = closest;
                            }
                            else
                            {
                                newTarget.Ship = gates[1];
                            }
                        }
                        else
                        {
                            if (!scene.PlayerBase.Destroyed)
                            {
                                newTarget.Ship = scene.PlayerBase.Ship;
                            }
                            else if (scene.FriendlyShips.Count > 0) { newTarget.Ship = scene.FriendlyShips[0]; }
                            else newTarget.Ship = gates[1];
                        }
                    }

                    leader = scene.AddEnemyLocal(groupingSpawnPoint, shipName, newTarget, newFormation, true, false).Ship;

                    scene.AddShockwave(leader.K.position, leader.Attributes.CollisionRadius * 5, 0, EntityType.ENEMY_TYPE, leader.NetType, leader.NetworkID, Color.White, true, false);
                    scene.AddWarpBubble(leader.K.position, leader.Attributes.CollisionRadius, (int)leader.Attributes.SizeType + 1);
                }
                else
                {
                    newTarget.TargetType = TargetType.Formation;
                    newTarget.Ship = leader;

                    Ship newShip = scene.AddEnemyLocal(groupingSpawnPoint + offset,
                                                    shipName,
                                                    newTarget,
                                                    newFormation,
                                                    false, false).Ship;
                    otherShips.Add(newShip);
                }

                index++;
            }

            RepositionShipsToFormation(otherShips, groupingSpawnPoint, leader.Attributes.CollisionRadius);

            return newFormation;
        }

        /// <summary>
        /// Adds ships to an existing formation, all targeting its current leader and each flagged
        /// NewEscort. The same five-slot pool guard applies; an early return skips the ring layout
        /// for ships already added.
        /// </summary>
        public void SpawnEscortGroupingNoWarp(Grouping group, Vector2 groupingSpawnPoint, bool supply, Formation newForm)
        {
            int index = 0;

            List<Ship> otherShips = new List<Ship>();
            foreach (ShipType shipName in group.EnemyNames)
            {
                if (scene.ShipPool.AvailableCount <= 5) { return; }

                double angle = rand.NextDouble() * 2 * Math.PI;
                Vector2 offset = AngleHelper.ToVector(angle);
                offset *= groupRadius;

                Target newTarget = new Target();

                newTarget.TargetType = TargetType.Formation;
                newTarget.Ship = newForm.Leader.Ship;

                Enemy newEscort = scene.AddEnemyLocal(groupingSpawnPoint + offset,
                                                shipName,
                                                newTarget,
                                                newForm,
                                                false, false);
                newEscort.NewEscort = true;
                otherShips.Add(newEscort.Ship);
                index++;
            }

            RepositionShipsToFormation(otherShips, groupingSpawnPoint, newForm.Leader.Ship.Attributes.CollisionRadius);
        }

        /// <summary>
        /// Builds one to three ships: NextDouble times 3 plus 1 lies in [1, 4) and truncates to 1,
        /// 2 or 3. The first is a laser destroyer that leads and attacks the player base; the rest
        /// are laser gunboats. The group spawns at gates[0] and is followed by a warning
        /// notification at that point.
        /// </summary>
        public void SpawnRandomGrouping()
        {
            Grouping enemyCluster = new Grouping();

			double numShips = rand.NextDouble()*3 + 1;
			double side = rand.NextDouble();
			int ships = (int)numShips;
            int index = 0;
            Ship leader = null;
            Formation newFormation = scene.AddFormation();
            
            List<Ship> otherShips = new List<Ship>();
            for (int i = 0; i < ships; i++)
            {
                rand.NextDouble();
                if (i == 0)
                {
                    enemyCluster.EnemyNames.Add(ShipType.EnemyDestroyerLaser1);
                }
                else
                {
                    enemyCluster.EnemyNames.Add(ShipType.EnemyGunBoatLaser1);
                }
            }

            Vector2 randomPosition = new Vector2();
			
			if(side > 0.5)
			{
				randomPosition = gates[0].K.position;
			}
			else
			{
				randomPosition = gates[0].K.position;
			}

            foreach (ShipType shipName in enemyCluster.EnemyNames)
            {
                // This path stops only when the pool is completely empty, unlike the five-slot
                // guard elsewhere.
                if (scene.ShipPool.AvailableCount == 0) { return; }

                double angle = rand.NextDouble() * 2 * Math.PI;
                Vector2 offset = AngleHelper.ToVector(angle);
                offset *= groupRadius;

                Target newTarget = new Target();

                if (index == 0)
                {
                    newTarget.TargetType = TargetType.Attack;
                    newTarget.Ship = scene.PlayerBase.Ship;

                    leader = scene.AddEnemyLocal(randomPosition, shipName, newTarget, newFormation, true, true).Ship;

                    scene.AddShockwave(leader.K.position, leader.Attributes.CollisionRadius * 5, EntityType.ENEMY_TYPE, Color.White, true, false);
                    scene.AddWarpBubble(leader.K.position, leader.Attributes.CollisionRadius, (int)leader.Attributes.SizeType + 1);
                }
                else
                {
                    newTarget.TargetType = TargetType.Formation;
                    newTarget.Ship = leader;

                    Ship newShip = scene.AddEnemyLocal(randomPosition + offset, 
                                                    shipName, 
                                                    newTarget, 
                                                    newFormation,
                                                    false, true).Ship;

                    otherShips.Add(newShip);
                }

                index++;
            }

            // Reads leader.Attributes, so this line assumes the leader was created above.
            RepositionShipsToFormation(otherShips, randomPosition, leader.Attributes.CollisionRadius);

            NotificationSystem.AddNotification("Enemy warp signature detected!", randomPosition, Color.Red, true, true, scene.Time);
        }


        /// <summary>
        /// Spawns a group at a gate, with the leader as well as the followers at random offsets. It
        /// has no pool guard, no ring layout and no warp effects.
        /// </summary>
        public void SpawnEnemyGrouping (Grouping group, int gateIndex)
        {
            Vector2 groupingSpawnPoint = gates[gateIndex].K.position;

            int index = 0;
            Ship leader = null;
            Formation newFormation = scene.AddFormation();

            foreach (ShipType shipName in group.EnemyNames)
            {
                double angle = rand.NextDouble() * 2 * Math.PI;
                Vector2 offset = AngleHelper.ToVector(angle);
                offset *= groupRadius;

                Target newTarget = new Target();

                if (index == 0)
                {
                    newTarget.TargetType = TargetType.Attack;
                    newTarget.Ship = scene.PlayerBase.Ship;

                    Ship lead = scene.AddEnemyLocal(groupingSpawnPoint + offset, shipName, newTarget, newFormation, true, true).Ship;
                    leader = lead;
                }
                else
                {
                    newTarget.TargetType = TargetType.Formation;
                    newTarget.Ship = leader;

                    Ship newShip = scene.AddEnemyLocal(groupingSpawnPoint + offset,
                                                    shipName,
                                                    newTarget,
                                                    newFormation,
                                                    false, true).Ship;
                }

                index++;
            }
        }

        /// <summary>
        /// Defers a practice spawn to the next host Update.
        /// </summary>
        public void SetFlagForSpawning()
        {
            practiceSpawnFlag = true;
        }

        /// <summary>
        /// Clears the flag first so one request yields one formation. Survival draws a random
        /// formation; every other mode uses the practice filter.
        /// </summary>
        public void SpawnPracticeFormation()
        {
            practiceSpawnFlag = false;

            float outputInnerRadius = -1;
            SpawnData? formationData = null;

            if (scene.LocalGameData.GameMode == GameMode.Survival) { formationData = randomSpawner.GetRandomFormation(out outputInnerRadius); }
            else { formationData = randomSpawner.GetPracticeFormation(out outputInnerRadius, PracticeShips); }

            if (formationData != null)
            {
                SpawnData spawnData = (SpawnData)formationData;

                FormationData spawnFormation = spawnData.Data;
                String formationString = spawnData.contentString;

                Vector2 enemyPos = RandomMath.RandomDirection();
                enemyPos *= outputInnerRadius;
                
                CreateFormation(spawnFormation, formationString, enemyPos, false, scene.NetworkSession);
            }
        }

        /// <summary>
        /// Runs once per level, guarded by initialized. Fills the four gate slots from
        /// StaticEntities: gates, the allied station, or hidden targets. Slots past the entity
        /// count get a blank ship at the origin, and an entity of any other type leaves its slot
        /// unset. Pool ids run 255, 254, 253, 252 for slots 0–3, the base takes 0 and the player
        /// takes 1.
        /// </summary>
        public void InitialSpawn(NetworkSession networkSession, float randomAngle)
        {
            if (initialized) { return; }

            Scene.camera.K.position = levelData.CameraStartPos;
            
            this.randomAngle = randomAngle;

            for (int i = 0; i < 4; i++)
            {
                if (i < levelData.StaticEntities.Count)
                {
                    if (levelData.StaticEntities[i].Type == NeutralType.EnemyGate)
                    {
                        Ship gate = scene.AddShip(Extensions.Rotate(levelData.StaticEntities[i].Position, randomAngle), EntityType.NEUTRAL_TYPE, NetworkEntityType.DontCare, 256-i-1, false);
                        gate.LoadContent("Gate");
                        gate.LayerDepth = 0.2f;
                        gates[i] = gate;
                    }
                    else if (levelData.StaticEntities[i].Type == NeutralType.FriendlyStation)
                    {
                        Boolean warpIn = true;
                        // In CurrentLevel 6 the allied station is placed without warping in.
                        if (scene.LocalGameData.CurrentLevel == 6)
                        {
                           warpIn = false;
                        }

                        scene.AlliedStation.Create(Extensions.Rotate(levelData.StaticEntities[i].Position, randomAngle), scene, 256-i-1, warpIn); 
                        scene.AlliedStation.LoadContent();
                        gates[i] = scene.AlliedStation.Ship;
                    }
                    else if (levelData.StaticEntities[i].Type == NeutralType.HiddenTarget)
                    {
                        Ship gateBlank = scene.AddShip(Extensions.Rotate(levelData.StaticEntities[i].Position, randomAngle), EntityType.NEUTRAL_TYPE, NetworkEntityType.DontCare, 256-i-1, false);
                        gateBlank.LoadContent("BlankShip");
                        gateBlank.LayerDepth = 0.2f;

                        gates[i] = gateBlank;
                    }
                }
                else
                {
                    Ship gateBlank = scene.AddShip(Vector2.Zero, EntityType.NEUTRAL_TYPE, NetworkEntityType.DontCare, 256-i-1, false);
                    gateBlank.LoadContent("BlankShip");
                    gateBlank.LayerDepth = 0.2f;

                    gates[i] = gateBlank;
                }
            }
            // Captures gate positions now, so later gate spawns use the positions at level start.
            for (int i = 0; i < levelData.EnemyStartIndexes.Count; i++)
            {
                possibleSpawnPositions.Add(gates[levelData.EnemyStartIndexes[i]].K.position);
            }

            //add abaddon
            if (levelData.AbaddonWarpIn && !scene.GameInProgress)
            {
                scene.PlayerBase.Ship = scene.AddShip(Extensions.Rotate(levelData.AbaddonSpawnPos, randomAngle), EntityType.PLAYER_TYPE, NetworkEntityType.PlayerBaseType, 0, true);
            }
            else
            {
                scene.PlayerBase.Ship = scene.AddShip(Extensions.Rotate(levelData.AbaddonSpawnPos, randomAngle), EntityType.PLAYER_TYPE, NetworkEntityType.PlayerBaseType, 0, false);   
            }

            Target newTarget = new Target();
            // Move and Still both give a Move target on the level's chosen gate; any other
            // movement type makes the base defend it.
            newTarget.Ship = Gates[levelData.AbaddonMoveIndex];

            if (levelData.AbaddonMoveType == AbaddonMovement.Move || levelData.AbaddonMoveType == AbaddonMovement.Still)
            {
                newTarget.TargetType = TargetType.Move;
            }
            else
            {
                newTarget.TargetType = TargetType.Defend;
            }

            scene.PlayerBase.CurrentTarget = newTarget;

            // Registers the base with the network ship list under its own pool id.
            scene.NetworkShips.AddNPCShip(scene.PlayerBase.Ship, scene.PlayerBase.Ship.PoolID);

            // Sets starting turrets and cash by mode. Story level 0 gets neither here, Survival
            // and Deathmatch set cash, and Intercept only sets turrets.
            if (scene.LocalGameData.GameMode == GameMode.Story && scene.LocalGameData.CurrentLevel != 0)
                scene.LocalGameData.SetStoryModeTurrets();
            else if (scene.LocalGameData.GameMode == GameMode.Survival)
                scene.LocalPlayerData.CurrentCash = 10000;
            else if (scene.LocalGameData.GameMode == GameMode.Practice)
            {
                scene.LocalGameData.SetPracticeTurrets();
                scene.LocalPlayerData.CurrentCash = 5000000;
            }
            else if (scene.LocalGameData.GameMode == GameMode.Assault)
            {
                scene.LocalGameData.SetAssaultTurrets();
                scene.LocalPlayerData.CurrentCash = 200000;
            }
            else if (scene.LocalGameData.GameMode == GameMode.Intercept)
                scene.LocalGameData.SetAmbushTurrets();
            else if (scene.LocalGameData.GameMode == GameMode.Deathmatch)
            {
                scene.LocalPlayerData.CurrentCash = 100000;
                scene.LocalGameData.SetVersusTurrets();
            }

            // The squad leader gets 5000 per remote gamer on top of the mode's cash; three remote
            // gamers add 15000.
            if (networkSession != null)
                if (scene.LocalPlayerData.IsLocalGamerLeader(networkSession, scene.LocalGameData.GameMode))
                    scene.LocalPlayerData.CurrentCash += squadLeaderCash * networkSession.RemoteGamers.Count;

            scene.MainHud.SetCashString(scene.LocalPlayerData.CurrentCash.ToString());

            scene.PlayerBase.Ship.LayerDepth = 0.4f;
            scene.PlayerBase.Ship.LoadAbaddonContent();

            if (scene.LocalGameData.GameMode == GameMode.Story)
            {
                // From story level 3 on, the base keeps the armor saved in the game data.
                if (scene.LocalGameData.CurrentLevel > 2) { scene.PlayerBase.Ship.Armor = scene.LocalGameData.AbaddonArmor; }
            }

            if(levelData.AbaddonWarpIn && !scene.GameInProgress)
                scene.AddWarpBubble(scene.PlayerBase.Ship.K.position, scene.PlayerBase.Ship.Attributes.CollisionRadius, (int)scene.PlayerBase.Ship.Attributes.SizeType + 1);

            //add player
            Player player = scene.Player;
            
            // The player ship starts on the base's position and is marked docked below.
            player.Ship = scene.AddShip(scene.PlayerBase.Ship.K.position, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerType, 1, false);
            player.Ship.LayerDepth = 0.9f;
            player.Ship.LoadContent(scene.LocalPlayerData);
            player.Ship.IsLocal = true;
            if (networkSession != null)
            {
                player.Ship.IsNetworked = true;
            }
            player.Ship.UpdatesBetweenPacketSend = 3;
            player.Ship.K.position = scene.PlayerBase.Ship.K.position;
            player.Ship.K.velocity = new Vector2(0, 10);
            player.Ship.K.orientation = (float)Math.PI / 2; //facing right
            player.Ship.Removable = true;

            scene.PlayerDocked = true;

            // Only the first listed station position is used, rotated like the rest of the layout.
            // A packet is written only when hosting.
            if (levelData.StationPositions.Count > 0)
            {
                scene.EnemyStation.Create(Extensions.Rotate(levelData.StationPositions[0], randomAngle), scene);
                scene.EnemyStation.LoadContent();
                if (networkSession != null && networkSession.IsHost)
                {
                    scene.WriteStationPacket();
                }
            }
            // Set last, so an InitialSpawn that throws part way can be called again.
            initialized = true;
        }
        
    #region Grouping the formations

        /// <summary>
        /// Lays followers on rings around the leader, larger size types first (SizeType index 3
        /// down to 0), with at most four ships of one size type per ring. Each ring's radius is the
        /// previous radius plus twice the chosen ship's collision radius, the previous ring's ship
        /// radius, and 20. With leader radius 50 and a ship radius of 30: the first ring is 50 + 60
        /// + 0 + 20 = 130, and the next is 130 + 60 + 30 + 20 = 240. The method removes ships from
        /// shipList, so the caller's list is emptied.
        /// </summary>
        void RepositionShipsToFormation(List<Ship> shipList, Vector2 position, float leaderRadius)
        {
            // Size types are cast to indexes 0–3, so every ship's SizeType must fall in that
            // range.
            int[] shipCount = new int[4];

            float rad = leaderRadius;
            float prevRad = 0;

            List<CircleFormation> circles = new List<CircleFormation>();
            foreach (Ship ship in shipList)
            {
                shipCount[(int)ship.Attributes.SizeType]++;
            }

            for (int i = 3; i >= 0; i--)
            {
                if (shipCount[i] > 0)
                {
                    float tempRadius = 0;
                    Ship temp = null;

                    // Starts a ring, seeded by a ship of this size type found by the radius
                    // search.
                    while (shipCount[i] > 0)
                    {
                        foreach (Ship s in shipList)
                        {
                            if ((int)s.Attributes.SizeType == i)
                            {
                                if (s.Attributes.CollisionRadius >= tempRadius)
                                {
                                    tempRadius = s.Attributes.CollisionRadius;
                                    temp = s;
                                }
                            }
                        }
                        
                        CircleFormation myCircle = new CircleFormation();
                        myCircle.Radius = rad + tempRadius*2 + prevRad + 20;
                        rad = myCircle.Radius;
                        prevRad = tempRadius;
                        myCircle.AddShip(temp);
                        
                        shipList.Remove(temp);
                        shipCount[i]--;

                        // Fills the ring with further ships of the same size type, in list order,
                        // until it holds four or none of that type remain.
                        while (myCircle.NumShips < 4 && shipCount[i] > 0)
                        {
                            for (int j = 0; j < shipList.Count; j++)
                            {
                                Ship s = shipList[j];
                                
                                if ((int)s.Attributes.SizeType == i)
                                {
                                    myCircle.AddShip(s);
                                    shipList.Remove(s);
                                    shipCount[i]--;
                                    j = 0;
                                    break;
                                }
                            }
                            
                        }
                        
                        circles.Add(myCircle);
                    }
                }
                
            }

            Vector2 totalMove = position;
            foreach (CircleFormation circle in circles)
            {
                // Ships on a ring are spaced evenly: three ships sit 120 degrees apart, starting
                // along angle 0.
                float angle = MathHelper.TwoPi/circle.NumShips;
                Vector2 radialMove = Vector2.Zero;
                for (int i = 0; i < circle.NumShips; i++)
                {
                    Vector2 move = AngleHelper.ToVector(angle*i);
                    move *= circle.Radius;

                    radialMove += move;
                    circle.SetShipPosition(i, position + move);
                    Ship currShip = circle.Ships[i];

                    // Turns each ship toward the world origin (the negated position), not toward
                    // the formation center.
                    currShip.K.orientation = (float)AngleHelper.GetAngle(-(currShip.K.position));
                    
                    

                    // Warp effects are added only after each ship has reached its ring position,
                    // so they appear where the ship ends up.
                    scene.AddShockwave(currShip.K.position, currShip.Attributes.CollisionRadius * 5, EntityType.ENEMY_TYPE, Color.White, true, false);
                    scene.AddWarpBubble(currShip.K.position, currShip.Attributes.CollisionRadius, (int)currShip.Attributes.SizeType + 1);
                }
                
                totalMove += radialMove;
            }
        }

        #endregion
	}
}
