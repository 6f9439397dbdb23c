using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// The player's profile: loadout and cash, options, records, rank and power orbs. The profile
    /// file holds all but the loadout and cash, which the campaign slots (SaveData) keep.
    /// </summary>
    public class PlayerData
    {
        // Cash the fleet injects per campaign level (index CurrentLevel - 1).
        public static int[] CashArray = { 0, 5000, 7500, 10000, 12500, 15000, 20000, 25000 };
        public const int InventorySize = 24;
        const string FileName = "PlayerData.sav";
        static readonly string[] rankNames = { "Cadet", "Ensign", "Lieutenant", "Lieutenant Commander", "Commander", "Captain", "Commodore", "Rear Admiral", "Vice Admiral", "Admiral" };
        static readonly int[] rankThresholds = { 0, 100, 300, 600, 1000, 1500, 2200, 3000, 4000, 5500 };

        public float CurrentCash;
        public float TotalCashInjections;
        public int RecentCashInjections;
        public ShipAttributes CurrentShipAttributes;
        public WeaponAttributes ForwardGunAttributes;
        public WeaponAttributes TurretAttributes;
        public AbilityType Ability1;
        public AbilityType Ability2;
        // Ships keep this list by reference, so it is changed in place and never replaced.
        public List<PowerOrb> InstalledPowerOrbs = new List<PowerOrb>();
        public List<PowerOrb> PowerOrbInventory = new List<PowerOrb>();

        public bool AbaddonRepairWarnings = true;
        public bool BattleModeConversations = true;
        public bool Communications = true;
        public bool ControllerInfo = true;
        public bool ControllerRumble = true;
        public float CurrentMusicVolume = 0.55f;
        public float CurrentSoundVolume = 0.75f;
        public MovementType MoveType = MovementType.PointAndThrust;

        public bool NeedsToBeLoaded;
        public bool NeedsToBeSaved;
        public int RankPoints;
        public int LeaderID;

        // Best times: Assault, Assault MP, Survival, Survival MP. Best intercept ratings: SP, MP.
        // Zero means no record. The old arrays hold the records an IsBestScore call replaced.
        TimeSpan[] bestTimes = new TimeSpan[4], oldBestTimes = new TimeSpan[4];
        int[] bestRatings = new int[2], oldBestRatings = new int[2];

        public void InitalizeNewGame(string name)
        {
            CurrentCash = 0;
            TotalCashInjections = 0;
            Ability1 = AbilityType.None;
            Ability2 = AbilityType.None;
        }

        /// <summary>
        /// Loads the level's shop lists and takes the equipped items' attributes from them.
        /// </summary>
        public void LoadStoryModeAttributes(ContentManager content, int level)
        {
            BuyLists.LoadStoryModeLists(level, content);
            CurrentShipAttributes = FromList(BuyLists.ShipList, CurrentShipAttributes.Name, CurrentShipAttributes);
            ForwardGunAttributes = FromList(BuyLists.FixedGunList, ForwardGunAttributes.Name, ForwardGunAttributes);
            TurretAttributes = FromList(BuyLists.TurretList, TurretAttributes.Name, TurretAttributes);
            // From level 2 the story has the pilot use Recall and Invulnerability
            // (TriggerSystem.TriggerAbility), before the ability shops open.
            if (level >= 2 && Ability1 == AbilityType.None)
                Ability1 = AbilityType.Recall;
            if (level >= 2 && Ability2 == AbilityType.None)
                Ability2 = AbilityType.Invulnerability;
        }

        // An item the level does not sell gives way to the first one it does, since the shop menus
        // look the equipped item up in the level's list (level 3 sells lasers only); none equipped
        // (a null name) stays as it is.
        static T FromList<T>(Dictionary<string, T> list, string name, T current)
        {
            T found;
            if (name == null || list.Count == 0)
                return current;
            return list.TryGetValue(name, out found) ? found : list.Values.First();
        }

        #region Rank and records

        public int RankIndex()
        {
            int i = rankThresholds.Length - 1;
            while (RankPoints < rankThresholds[i])
                i--;
            return i;
        }

        public string RankToString()
        {
            return rankNames[RankIndex()];
        }

        /// <summary>
        /// Adds and returns the rank points a finished game earns; multiplayer earns double.
        /// </summary>
        public int AssignRankPoints(GameMode mode, TimeSpan time, int kills, bool multiplayer)
        {
            int points = mode == GameMode.Story ? 100 : mode == GameMode.Survival ? (int)time.TotalSeconds / 6 :
                mode == GameMode.Intercept ? kills * 5 : mode == GameMode.Deathmatch ? 50 : 0;
            if (multiplayer)
                points *= 2;
            RankPoints += points;
            NeedsToBeSaved = true;
            return points;
        }

        static int TimeIndex(GameMode mode, bool multiplayer)
        {
            return (mode == GameMode.Survival ? 2 : 0) + (multiplayer ? 1 : 0);
        }

        /// <summary>
        /// True when the game beats the mode's record (a shorter Assault, a longer Survival, a
        /// higher Intercept rating); the record is then replaced and the old one kept.
        /// </summary>
        public bool IsBestScore(GameMode mode, TimeSpan time, int ambushKills, bool multiplayer)
        {
            int i = TimeIndex(mode, multiplayer), r = multiplayer ? 1 : 0;
            bool best = mode == GameMode.Intercept ? ambushKills > bestRatings[r] :
                mode == GameMode.Survival ? time > bestTimes[i] :
                mode == GameMode.Assault && (bestTimes[i] == TimeSpan.Zero || time < bestTimes[i]);
            if (best)
            {
                bestTimes.CopyTo(oldBestTimes, 0);
                bestRatings.CopyTo(oldBestRatings, 0);
                if (mode == GameMode.Intercept)
                    bestRatings[r] = ambushKills;
                else
                    bestTimes[i] = time;
                NeedsToBeSaved = true;
            }
            return best;
        }

        static string TimeString(TimeSpan time)
        {
            return time == TimeSpan.Zero ? "N/A" : ((int)time.TotalMinutes).ToString("00") + ":" + time.Seconds.ToString("00") + "." + (time.Milliseconds / 100);
        }

        static string ScoreString(GameMode mode, bool multiplayer, TimeSpan[] times, int[] ratings)
        {
            if (mode == GameMode.Intercept)
                return ratings[multiplayer ? 1 : 0] == 0 ? "N/A" : ratings[multiplayer ? 1 : 0].ToString();
            return mode == GameMode.Assault || mode == GameMode.Survival ? TimeString(times[TimeIndex(mode, multiplayer)]) : "N/A";
        }

        public string BestScoreString(GameMode mode, bool multiplayer)
        {
            return ScoreString(mode, multiplayer, bestTimes, bestRatings);
        }

        public string BestOldScoreString(GameMode mode, bool multiplayer)
        {
            return ScoreString(mode, multiplayer, oldBestTimes, oldBestRatings);
        }

        public string BestAssaultTimeString() { return TimeString(bestTimes[0]); }
        public string BestAssaultTimeStringMP() { return TimeString(bestTimes[1]); }
        public string BestSurvivalTimeString() { return TimeString(bestTimes[2]); }
        public string BestSurvivalTimeStringMP() { return TimeString(bestTimes[3]); }
        public string BestAmbushScoreString() { return BestScoreString(GameMode.Intercept, false); }
        public string BestAmbushScoreStringMP() { return BestScoreString(GameMode.Intercept, true); }

        // Seconds (or kills) still to go before the record; zero or less once it is reached.
        public int BestAssault(TimeSpan time) { return (int)(bestTimes[0] - time).TotalSeconds; }
        public int BestAssaultMP(TimeSpan time) { return (int)(bestTimes[1] - time).TotalSeconds; }
        public int BestSurvival(TimeSpan time) { return (int)(bestTimes[2] - time).TotalSeconds; }
        public int BestSurvivalMP(TimeSpan time) { return (int)(bestTimes[3] - time).TotalSeconds; }
        public int BestIntercept(int kills) { return bestRatings[0] - kills; }
        public int BestInterceptMP(int kills) { return bestRatings[1] - kills; }

        #endregion

        #region Power orbs

        public bool AddPowerOrbToInventory(PowerOrb powerOrb)
        {
            return AddPowerOrbToInventory(powerOrb, false);
        }

        /// <summary>
        /// False when the inventory is full. With install, the orb also goes into a free slot of
        /// the current ship.
        /// </summary>
        public bool AddPowerOrbToInventory(PowerOrb powerOrb, bool install)
        {
            if (PowerOrbInventory.Count >= InventorySize)
                return false;
            PowerOrbInventory.Add(powerOrb);
            if (install && InstalledPowerOrbs.Count < CurrentShipAttributes.NumPowerOrbSlots)
                InstallPowerOrb(powerOrb);
            NeedsToBeSaved = true;
            return true;
        }

        /// <summary>
        /// Adds the orb to a full inventory in place of the weakest one.
        /// </summary>
        public void ReplaceWeakestPowerOrb(PowerOrb powerOrb)
        {
            PowerOrb weakest = PowerOrbInventory.OrderBy(o => o.Attributes.Level).First();
            RemovePowerOrb(weakest);
            AddPowerOrbToInventory(powerOrb, false);
        }

        public void RemovePowerOrb(PowerOrb powerOrb)
        {
            PowerOrbInventory.Remove(powerOrb);
            InstalledPowerOrbs.Remove(powerOrb);
            NeedsToBeSaved = true;
        }

        public void InstallPowerOrb(PowerOrb powerOrb)
        {
            InstalledPowerOrbs.Add(powerOrb);
            NeedsToBeSaved = true;
        }

        /// <summary>
        /// Fits the installed orbs to the current ship's slots, filling free slots with the
        /// strongest orbs not installed.
        /// </summary>
        public void AutomaticInstall()
        {
            int slots = CurrentShipAttributes.NumPowerOrbSlots;
            if (InstalledPowerOrbs.Count > slots)
                InstalledPowerOrbs.RemoveRange(slots, InstalledPowerOrbs.Count - slots);
            foreach (PowerOrb orb in PowerOrbInventory.OrderByDescending(o => o.Attributes.Level).ToList())
                if (InstalledPowerOrbs.Count < slots && !InstalledPowerOrbs.Contains(orb))
                    InstalledPowerOrbs.Add(orb);
        }

        /// <summary>
        /// Orders the inventory for display: installed orbs first, then by type and level, so
        /// equal orbs stand together.
        /// </summary>
        public void ResetPowerOrbIventory()
        {
            List<PowerOrb> sorted = PowerOrbInventory.OrderBy(o => !InstalledPowerOrbs.Contains(o)).ThenBy(o => o.Attributes.Type).ThenByDescending(o => o.Attributes.Level).ToList();
            PowerOrbInventory.Clear();
            PowerOrbInventory.AddRange(sorted);
        }

        /// <summary>
        /// The orb a finished game earns, or null: a won Story level by its number, Survival by
        /// minutes survived, Intercept by rating.
        /// </summary>
        public PowerOrb AwardPowerOrb(GameMode mode, TimeSpan time, int kills, ScreenManager screenManager)
        {
            int level = mode == GameMode.Story ? (screenManager.LocalGameData.CurrentLevel + 1) / 2 :
                mode == GameMode.Survival ? (int)time.TotalMinutes / 5 : mode == GameMode.Intercept ? kills / 25 : 0;
            if (level < 1)
                return null;
            PowerOrbTypes type = (PowerOrbTypes)RandomMath.RandomIntBetween(0, Extensions.GetEnumLength(typeof(PowerOrbTypes)) - 1);
            return LoadPowerOrb(screenManager.Game.Content, type, (PowerOrbLevels)Math.Min(level, 4));
        }

        public static PowerOrb LoadPowerOrb(ContentManager content, PowerOrbTypes type, PowerOrbLevels level)
        {
            PowerOrb orb = new PowerOrb(content.Load<PowerOrbAttributes>("PowerOrbs\\" + type.ToString()));
            orb.Attributes.Level = level;
            return orb;
        }

        #endregion

        #region Network

        public void WriteLobbyPacket(PacketWriter writer)
        {
            WriteProfile(writer);
        }

        public void PopulateFromLobbyPacket(PacketReader reader, ContentManager content)
        {
            ReadProfile(reader, content);
        }

        /// <summary>
        /// The squad leader is the gamer with the most rank points (the lower id on a tie).
        /// </summary>
        public void ObtainLeaderID(Dictionary<int, PlayerData> remotePlayerData, LocalNetworkGamer localGamer)
        {
            LeaderID = localGamer.Id;
            int points = RankPoints;
            foreach (KeyValuePair<int, PlayerData> pair in remotePlayerData)
                if (pair.Value.RankPoints > points || (pair.Value.RankPoints == points && pair.Key < LeaderID))
                {
                    LeaderID = pair.Key;
                    points = pair.Value.RankPoints;
                }
        }

        public bool IsLocalGamerLeader(NetworkSession networkSession, GameMode mode)
        {
            return (mode == GameMode.Survival || mode == GameMode.Intercept) && LeaderID == networkSession.LocalGamers[0].Id;
        }

        #endregion

        #region File

        // Rank, records and orbs: the part of the profile other gamers see in the lobby.
        void WriteProfile(BinaryWriter writer)
        {
            writer.Write(RankPoints);
            foreach (TimeSpan time in bestTimes)
                writer.Write(time.Ticks);
            foreach (int rating in bestRatings)
                writer.Write(rating);
            writer.Write(PowerOrbInventory.Count);
            foreach (PowerOrb orb in PowerOrbInventory)
            {
                writer.Write((int)orb.Attributes.Type);
                writer.Write((int)orb.Attributes.Level);
                writer.Write(InstalledPowerOrbs.Contains(orb));
            }
        }

        void ReadProfile(BinaryReader reader, ContentManager content)
        {
            RankPoints = reader.ReadInt32();
            for (int i = 0; i < bestTimes.Length; i++)
                bestTimes[i] = new TimeSpan(reader.ReadInt64());
            for (int i = 0; i < bestRatings.Length; i++)
                bestRatings[i] = reader.ReadInt32();
            PowerOrbInventory.Clear();
            InstalledPowerOrbs.Clear();
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                PowerOrb orb = LoadPowerOrb(content, (PowerOrbTypes)reader.ReadInt32(), (PowerOrbLevels)reader.ReadInt32());
                PowerOrbInventory.Add(orb);
                if (reader.ReadBoolean())
                    InstalledPowerOrbs.Add(orb);
            }
        }

        public void WritePowerOrbsToFile(StorageDevice device)
        {
            using (StorageContainer container = device.OpenContainer("Abaddon"))
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(container.Path, FileName))))
            {
                writer.Write(AbaddonRepairWarnings);
                writer.Write(BattleModeConversations);
                writer.Write(Communications);
                writer.Write(ControllerInfo);
                writer.Write(ControllerRumble);
                writer.Write(CurrentMusicVolume);
                writer.Write(CurrentSoundVolume);
                writer.Write((int)MoveType);
                writer.Write(RecentCashInjections);
                WriteProfile(writer);
            }
            NeedsToBeSaved = false;
        }

        /// <summary>
        /// Reads the profile file written by WritePowerOrbsToFile. Returns null on success or when
        /// there is no file yet, otherwise the exception that stopped the read.
        /// </summary>
        public Exception ReadFromFile(StorageDevice device, ScreenManager screenManager)
        {
            NeedsToBeLoaded = false;
            try
            {
                using (StorageContainer container = device.OpenContainer("Abaddon"))
                {
                    string filename = Path.Combine(container.Path, FileName);
                    if (!File.Exists(filename))
                        return null;
                    using (BinaryReader reader = new BinaryReader(File.OpenRead(filename)))
                    {
                        AbaddonRepairWarnings = reader.ReadBoolean();
                        BattleModeConversations = reader.ReadBoolean();
                        Communications = reader.ReadBoolean();
                        ControllerInfo = reader.ReadBoolean();
                        ControllerRumble = reader.ReadBoolean();
                        CurrentMusicVolume = reader.ReadSingle();
                        CurrentSoundVolume = reader.ReadSingle();
                        MoveType = (MovementType)reader.ReadInt32();
                        RecentCashInjections = reader.ReadInt32();
                        ReadProfile(reader, screenManager.Game.Content);
                    }
                    // The loaded options apply at once, not only when the options screen opens.
                    screenManager.AudioManager.MusicVolume = CurrentMusicVolume;
                    screenManager.AudioManager.SoundVolume = CurrentSoundVolume;
                    XInputHelper.XGamePad.CurrentStatus.CurrentMovementType = MoveType;
                }
                return null;
            }
            catch (Exception e)
            {
                NeedsToBeSaved = true;
                return e;
            }
        }

        #endregion
    }
}
