/*
 * Packs pairs of floats into one float for network messages and keeps per-player match statistics
 * for a networked game. Packing keeps only the upper 16 bits of each value. MultiplayerScores
 * holds two tables keyed by player id, one for the level in progress and one running total.
 * Gameplay events go into the level table through the Add methods, AddCurrentScoresToTotal folds
 * that table into the totals and empties it, and the query methods rank players within either
 * table. Scores travel between machines as a type byte, an id byte and five numeric fields,
 * written by the Write methods and read back in the same order by the Read methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace FunGame
{
    /// <summary>
    /// Packs two floats into the four bytes of one float and unpacks them again. Each value keeps
    /// only its two most significant bytes, which in IEEE 754 single precision hold the sign, the 8
    /// exponent bits and the top 7 mantissa bits. Range is kept but precision drops: 1.1f (bits
    /// 0x3F8CCCCD) comes back as 1.09375 (bits 0x3F8C0000).
    /// </summary>
    public static class PacketHelper
    {
        /// <summary>
        /// Scratch buffers shared by every call of the two Vector2 methods. ba1 and ba2 may be
        /// replaced by fresh arrays from BitConverter, while ba3 (and ba2 when unpacking) is
        /// written in place, so their contents hold only until the next call.
        /// </summary>
        private static byte[] ba1 = new byte[4];
        private static byte[] ba2 = new byte[4];
        private static byte[] ba3 = new byte[4];

        /// <summary>
        /// Builds the packed value from the high halves of X and Y, with X's two bytes first. On a
        /// little-endian machine, X = 1.0f (bytes 00 00 80 3F) and Y = 2.0f (bytes 00 00 00 40)
        /// give ba3 = 3F 80 40 00. PackedFloatToVector2 with sameEndian true turns that back into
        /// 1.0 and 2.0. The returned float only carries these bits; its numeric value means nothing
        /// by itself.
        /// </summary>
        public static float Vector2ToPackedFloat(Vector2 _in)
        {
            ba1 = BitConverter.GetBytes(_in.X);
            ba2 = BitConverter.GetBytes(_in.Y);
            // On little-endian machines the most significant bytes sit at indexes 3 and 2, so they
            // are copied from the top down, and ba3 holds each value's most significant byte
            // first.
            if (BitConverter.IsLittleEndian)
            {
                ba3[0] = ba1[3];
                ba3[1] = ba1[2];
                ba3[2] = ba2[3];
                ba3[3] = ba2[2];
            }
            else
            {
                // On big-endian machines indexes 0 and 1 already hold the most significant bytes,
                // so ba3 gets the same logical layout as in the little-endian branch.
                ba3[0] = ba1[0];
                ba3[1] = ba1[1];
                ba3[2] = ba2[0];
                ba3[3] = ba2[1];
            }
            return BitConverter.ToSingle(ba3, 0);
        }

        /// <summary>
        /// Reverses Vector2ToPackedFloat. Each component gets its two high bytes back with zeros
        /// below them, so the result is the original with its low 16 bits cleared. When sameEndian
        /// is false, every packed byte position is mirrored (index i is read as 3 - i) before the
        /// same rebuild.
        /// </summary>
        public static Vector2 PackedFloatToVector2(float _in, bool sameEndian)
        {
            ba1 = BitConverter.GetBytes(_in);
            if (sameEndian)
            {

                if (BitConverter.IsLittleEndian)
                {
                    // X's high bytes were stored at packed indexes 0 and 1, most significant
                    // first, so they go to indexes 3 and 2 of a little-endian float whose low
                    // bytes are zero. Y's bytes come from indexes 2 and 3 in the same way.
                    ba2[0] = 0;
                    ba2[1] = 0;
                    ba2[2] = ba1[1];
                    ba2[3] = ba1[0];
                    ba3[0] = 0;
                    ba3[1] = 0;
                    ba3[2] = ba1[3];
                    ba3[3] = ba1[2];
                }
                else
                {
                    // Big-endian floats keep the most significant byte at index 0, so the high
                    // bytes go to the front and zeros fill the back.
                    ba2[0] = ba1[0];
                    ba2[1] = ba1[1];
                    ba2[2] = 0;
                    ba2[3] = 0;
                    ba3[0] = ba1[2];
                    ba3[1] = ba1[3];
                    ba3[2] = 0;
                    ba3[3] = 0;
                }
            }
            else
            {
                // Same rebuild with the packed bytes read from the opposite end: X's high bytes
                // come from indexes 3 and 2, and Y's from indexes 1 and 0.
                if (BitConverter.IsLittleEndian)
                {
                    ba2[0] = 0;
                    ba2[1] = 0;
                    ba2[2] = ba1[2];
                    ba2[3] = ba1[3];
                    ba3[0] = 0;
                    ba3[1] = 0;
                    ba3[2] = ba1[0];
                    ba3[3] = ba1[1];
                }
                else
                {
                    ba2[0] = ba1[3];
                    ba2[1] = ba1[2];
                    ba2[2] = 0;
                    ba2[3] = 0;
                    ba3[0] = ba1[1];
                    ba3[1] = ba1[0];
                    ba3[2] = 0;
                    ba3[3] = 0;
                }
            }
            Vector2 v = new Vector2(BitConverter.ToSingle(ba2, 0), BitConverter.ToSingle(ba3, 0));
            return v;
        }

        /// <summary>
        /// Same packing as Vector2ToPackedFloat for two separate floats, but using local arrays, so
        /// it does not touch the shared buffers. in1 takes the first two bytes and in2 the last
        /// two; PackedFloatToFloats returns both values cut to their upper 16 bits.
        /// </summary>
        public static float FloatsToPackedFloat(float in1, float in2)
        {
            byte[] b1 = new byte[4];
            byte[] b2 = new byte[4];
            byte[] b3 = new byte[4];
            b1 = BitConverter.GetBytes(in1);
            b2 = BitConverter.GetBytes(in2);
            if (BitConverter.IsLittleEndian)
            {
                b3 = new byte[]{
                    b1[3], b1[2],
                    b2[3], b2[2]};
            }
            else
            {
                b3 = new byte[]{
                    b1[0], b1[1],
                    b2[0], b2[1]};
            }
            return BitConverter.ToSingle(b3, 0);
        }

        /// <summary>
        /// Mirror of PackedFloatToVector2 that writes through ref parameters and builds fresh
        /// arrays instead of using the shared buffers. out1 receives the value packed as in1 and
        /// out2 the one packed as in2, and sameEndian has the same meaning.
        /// </summary>
        public static void PackedFloatToFloats(float _in, ref float out1, ref float out2, bool sameEndian)
        {
            byte[] b1 = new byte[4];
            byte[] b2 = new byte[4];
            byte[] b3 = new byte[4];
            b1 = BitConverter.GetBytes(_in);
            if (sameEndian)
            {
                if (BitConverter.IsLittleEndian)
                {
                    b2 = new byte[]{
                        0, 0,
                        b1[1], b1[0]};
                    b3 = new byte[]{
                        0, 0,
                        b1[3], b1[2]};
                }
                else
                {
                    b2 = new byte[]{
                        b1[0], b1[1],
                        0, 0};
                    b3 = new byte[]{
                        b1[2], b1[3],
                        0, 0};
                }
            }
            else
            {
                if (BitConverter.IsLittleEndian)
                {
                    b2 = new byte[]{
                        0, 0,
                        b1[2], b1[3]};
                    b3 = new byte[]{
                        0, 0,
                        b1[0], b1[1]};
                }
                else
                {
                    b2 = new byte[]{
                        b1[3], b1[2],
                        0, 0};
                    b3 = new byte[]{
                        b1[1], b1[0],
                        0, 0};
                }
            }
            out1 = BitConverter.ToSingle(b2, 0);
            out2 = BitConverter.ToSingle(b3, 0);
        }
    }

    /// <summary>
    /// One row of the versus kill table: a player id, its kill count and that count as text. Rows
    /// compare by Kills and then by PlayerId, both ascending; UpdateKillList reverses the sorted
    /// list so the highest count comes first.
    /// </summary>
    public class VersusScore : IComparable<VersusScore>
    {
        public int PlayerId;
        public string ScoreString;
        public int Kills;

        /// <summary>
        /// Example: (id 2, 5 kills) sorts after (id 1, 3 kills). Of two players with 4 kills each,
        /// id 1 sorts before id 3.
        /// </summary>
        public int CompareTo(VersusScore gn)
        {
            if (Kills.CompareTo(gn.Kills) == 0)
            {
                return PlayerId.CompareTo(gn.PlayerId);
            }
            return Kills.CompareTo(gn.Kills);
        }


    }

    /// <summary>
    /// Statistics for one player, kept either for one level or summed over several. Every field
    /// starts at zero; the Add methods only accumulate, while the setters let packet reads
    /// overwrite values outright.
    /// </summary>
    public class PlayerScore
    {
        private float totalDamage;
        public float TotalDamage { get { return totalDamage; } set { totalDamage = value; } }

        private int totalKills;
        public int TotalKills { get { return totalKills; } set { totalKills = value; } }

        private int totalValueOfKills;
        public int TotalValueOfKills { get { return totalValueOfKills; } set { totalValueOfKills = value; } }

        private int totalDeaths;
        public int TotalDeaths { get { return totalDeaths; } set { totalDeaths = value; } }

        private int totalGreenSpentOnAbaddon;
        public int TotalGreenSpentOnAbaddon { get { return totalGreenSpentOnAbaddon; } set { totalGreenSpentOnAbaddon = value; } }


        /// <summary>
        /// Adds every field of inPlayerScore into this one and leaves inPlayerScore unchanged.
        /// AddCurrentScoresToTotal uses it to fold a level's figures into a total.
        /// </summary>
        public void AddPlayerScores(PlayerScore inPlayerScore)
        {
            TotalDamage += inPlayerScore.TotalDamage;
            TotalDeaths += inPlayerScore.TotalDeaths;
            TotalKills += inPlayerScore.TotalKills;
            TotalValueOfKills += inPlayerScore.TotalValueOfKills;
            TotalGreenSpentOnAbaddon += inPlayerScore.TotalGreenSpentOnAbaddon;
        }

        public void AddDamage(float damage)
        {
            TotalDamage += damage;
        }

        public void AddKill()
        {
            totalKills++;
        }

        public void AddDeath()
        {
            totalDeaths++;
        }

        public void AddGreenSpent(int amount)
        {
            TotalGreenSpentOnAbaddon += amount;
        }

        public void AddKillValue(int value)
        {
            totalValueOfKills += value;
        }
    }

    /// <summary>
    /// Any Add call with an unknown id creates that player's entry in the level table, so the table
    /// can fill even without Initialize.
    /// </summary>
    public class MultiplayerScores
    {
        /// <summary>
        /// Keyed by player id. Also serves as the lock object for the per-event Add methods.
        /// </summary>
        Dictionary<int, PlayerScore> currentLevelScores = new Dictionary<int, PlayerScore>();
        Dictionary<int, PlayerScore> totalScores = new Dictionary<int, PlayerScore>();
        /// <summary>
        /// Built from currentLevelScores by UpdateKillList. Its rows are not removed by Clear or
        /// ClearPlayerScore.
        /// </summary>
        public List<VersusScore> VersusScores = new List<VersusScore>();
        List<int> placeList = new List<int>();

        /// <summary>
        /// Seeds an empty level score for each gamer in the session, keyed by the gamer's Id cast
        /// to int. Existing entries are kept, so a repeat call mid-level loses nothing.
        /// </summary>
        public void Initialize(Microsoft.Xna.Framework.Net.NetworkSession session)
        {
            PlayerScore ps;
            foreach (var gamer in session.AllGamers)
            {
                ps = new PlayerScore();
                if (!currentLevelScores.ContainsKey((int)gamer.Id))
                {
                    currentLevelScores.Add((int)gamer.Id, ps);
                }
            }
        }

        /// <summary>
        /// Merges each level entry into the matching total, creating the total entry the first time
        /// a player is seen, then empties the level table. Until new events or Initialize add
        /// entries again, DetermineVersusPlace and the level-based Most methods return -1.
        /// </summary>
        public void AddCurrentScoresToTotal()
        {
            int key;
            PlayerScore ps;
            foreach (KeyValuePair<int, PlayerScore> pair in currentLevelScores)
            {
                if (totalScores.ContainsKey(pair.Key))
                {
                    key = pair.Key;
                    totalScores[key].AddPlayerScores(currentLevelScores[key]);
                }
                else
                {
                    ps = new PlayerScore();
                    totalScores.Add(pair.Key, ps);
                    ps.AddPlayerScores(currentLevelScores[pair.Key]);
                }
            }
            // The clear comes after the loop because changing the dictionary while it is being
            // enumerated invalidates the enumerator.
            currentLevelScores.Clear();
        }

        /// <summary>
        /// Refreshes one row per level entry, then sorts ascending and reverses, giving highest
        /// kills first with ties ordered by the higher PlayerId. Example: ids 1, 2 and 3 with 2, 5
        /// and 2 kills end up in the order 2, 3, 1.
        /// </summary>
        public void UpdateKillList()
        {
            foreach (KeyValuePair<int, PlayerScore> pair in currentLevelScores)
            {
                UpdateVersusScore(pair.Key, pair.Value.TotalKills);
            }
            VersusScores.Sort();
            VersusScores.Reverse();
        }

        /// <summary>
        /// Finds the row for playerId by linear search and rewrites its kills and text only when
        /// the count has changed. An unknown id gets a new row at the end, which stays unsorted
        /// until the next UpdateKillList.
        /// </summary>
        public void UpdateVersusScore(int playerId, int kills)
        {
            int index = -1;
            int count = 0;
            foreach (VersusScore vs in VersusScores)
            {
                if (vs.PlayerId == playerId)
                {
                    index = count;
                    break;
                }
                count++;
            }
            if (index >= 0)
            {
                if (kills != VersusScores[index].Kills)
                {
                    VersusScores[index].Kills = kills;
                    VersusScores[index].ScoreString = kills.ToString();
                }
            }
            else
            {
                VersusScore newVs = new VersusScore();
                newVs.PlayerId = playerId;
                newVs.Kills = kills;
                newVs.ScoreString = kills.ToString();
                VersusScores.Add(newVs);
            }
        }

        /// <summary>
        /// Place is one plus the number of level entries with strictly more kills. Tied players
        /// share a place and the following place is skipped: kills of 5, 3, 3 and 1 give places 1,
        /// 2, 2 and 4. Returns -1 when the player has no level entry.
        /// </summary>
        public int DetermineVersusPlace(int playerId)
        {
            PlayerScore ourPs = null;
            foreach (KeyValuePair<int, PlayerScore> pair in currentLevelScores)
            {
                if (pair.Key == playerId)
                {
                    ourPs = pair.Value;
                }
            }
            int place = 0;
            if (ourPs != null)
            {
                foreach (KeyValuePair<int, PlayerScore> pair in currentLevelScores)
                {
                    if (pair.Value.TotalKills > ourPs.TotalKills)
                    {
                        place++;
                    }
                }
            }
            else { return -1; }
            return place + 1;
        }

        /// <summary>
        /// Returns true if the player caused the most damage.
        /// </summary>
        public bool MostDamagedCaused(int playerIndex, bool total)
        {
            // The total flag chooses between the running totals and the current level; the rest of
            // the method reads only the chosen table.
            Dictionary<int, PlayerScore> dic;
            if (total)
            {
                dic = this.totalScores;
            }
            else
            {
                dic = this.currentLevelScores;
            }

            // True when no entry has strictly more damage, so tied leaders all get true. An id
            // missing from the chosen table gives false.
            if (dic.ContainsKey(playerIndex))
            {
                PlayerScore ourPs = dic[playerIndex];
                foreach (KeyValuePair<int, PlayerScore> pair in dic)
                {
                    if (pair.Value.TotalDamage > ourPs.TotalDamage)
                    {
                        return false;
                    }
                }
                return true;

            }
            return false;
        }

        /// <summary>
        /// Returns true if this player is the MVP.
        /// </summary>
        public bool IsMVP(int playerIndex, bool total)
        {
            Dictionary<int, PlayerScore> dic;
            if (total)
            {
                dic = this.totalScores;
            }
            else
            {
                dic = this.currentLevelScores;
            }

            if (dic.ContainsKey(playerIndex))
            {
                PlayerScore ourPs = dic[playerIndex];
                foreach (KeyValuePair<int, PlayerScore> pair in dic)
                {
                    // Ranks by damage times kill value, compared as floats; a player with zero
                    // kill value scores 0 whatever the damage. Example: 200 damage with kill value
                    // 3 (600) beats 500 damage with kill value 1 (500). Each tied leader gets
                    // true.
                    if (pair.Value.TotalDamage * pair.Value.TotalValueOfKills > ourPs.TotalDamage * ourPs.TotalValueOfKills)
                    {
                        return false;
                    }
                }
                return true;

            }
            return false;
        }

        public bool MostDeaths(int playerIndex, bool total)
        {
            Dictionary<int, PlayerScore> dic;
            if (total)
            {
                dic = this.totalScores;
            }
            else
            {
                dic = this.currentLevelScores;
            }

            if (dic.ContainsKey(playerIndex))
            {
                PlayerScore ourPs = dic[playerIndex];
                // A player with no deaths never counts as having the most deaths, even when nobody
                // has died.
                if (ourPs.TotalDeaths == 0) { return false; }
                foreach (KeyValuePair<int, PlayerScore> pair in dic)
                {
                    if (pair.Value.TotalDeaths > ourPs.TotalDeaths)
                    {
                        return false;
                    }
                }
                return true;

            }
            return false;
        }

        public bool MostKills(int playerIndex, bool total)
        {
            Dictionary<int, PlayerScore> dic;
            if (total)
            {
                dic = this.totalScores;
            }
            else
            {
                dic = this.currentLevelScores;
            }

            // True when nobody has strictly more kills in the chosen table, so every tied leader
            // gets true.
            if (dic.ContainsKey(playerIndex))
            {
                PlayerScore ourPs = dic[playerIndex];
                foreach (KeyValuePair<int, PlayerScore> pair in dic)
                {
                    if (pair.Value.TotalKills > ourPs.TotalKills)
                    {
                        return false;
                    }
                }
                return true;

            }
            return false;
        }

        /// <summary>
        /// Returns the id of the level entry with the most kills, or -1 when the level table is
        /// empty. Starting num at -1 lets a player with zero kills win. On a tie, the first entry
        /// met in the dictionary's enumeration wins, and Dictionary does not guarantee that order.
        /// </summary>
        public int MostDeadly()
        {
            Dictionary<int, PlayerScore> dic = currentLevelScores;

            int num = -1; int index = -1;
            foreach (KeyValuePair<int, PlayerScore> pair in dic)
            {
                if (pair.Value.TotalKills > num)
                {
                    num = pair.Value.TotalKills;
                    index = pair.Key;
                }
            }
            return index;
        }

        /// <summary>
        /// Same selection on TotalGreenSpentOnAbaddon: the largest amount wins, the first entry met
        /// wins a tie, and an empty level table gives -1.
        /// </summary>
        public int MostHonorable()
        {
            Dictionary<int, PlayerScore> dic = currentLevelScores;

            int num = -1; int index = -1;
            foreach (KeyValuePair<int, PlayerScore> pair in dic)
            {
                if (pair.Value.TotalGreenSpentOnAbaddon > num)
                {
                    num = pair.Value.TotalGreenSpentOnAbaddon;
                    index = pair.Key;
                }
            }
            return index;
        }

        /// <summary>
        /// Same selection on damage, with a float running maximum so fractional damage compares
        /// directly.
        /// </summary>
        public int MostDamaging()
        {
            Dictionary<int, PlayerScore> dic = currentLevelScores;

            float num = -1; int index = -1;
            foreach (KeyValuePair<int, PlayerScore> pair in dic)
            {
                if (pair.Value.TotalDamage > num)
                {
                    num = pair.Value.TotalDamage;
                    index = pair.Key;
                }
            }
            return index;
        }

        public int LeastDeaths()
        {
            Dictionary<int, PlayerScore> dic = currentLevelScores;

            // Any entry with fewer than 99999999 deaths can replace the starting bound, so the
            // first entry met with the lowest count wins; an empty table gives -1.
            int num = 99999999; int index = -1;
            foreach (KeyValuePair<int, PlayerScore> pair in dic)
            {
                if (pair.Value.TotalDeaths < num)
                {
                    num = pair.Value.TotalDeaths;
                    index = pair.Key;
                }
            }
            return index;
        }

        /// <summary>
        /// Highest TotalValueOfKills wins, compared through a float; an empty table gives -1.
        /// </summary>
        public int MostDestructive()
        {
            Dictionary<int, PlayerScore> dic = currentLevelScores;

            float num = -1; int index = -1;
            foreach (KeyValuePair<int, PlayerScore> pair in dic)
            {
                if (pair.Value.TotalValueOfKills > num)
                {
                    num = pair.Value.TotalValueOfKills;
                    index = pair.Key;
                }
            }
            return index;
        }

        /// <summary>
        /// Ranks by kill value plus green spent. Example: kill value 10 with 5 green spent (15)
        /// beats kill value 12 with none spent (12).
        /// </summary>
        public int MostValuable()
        {
            Dictionary<int, PlayerScore> dic = currentLevelScores;

            float num = -1; int index = -1;
            foreach (KeyValuePair<int, PlayerScore> pair in dic)
            {
                if (((float)pair.Value.TotalValueOfKills + (float)pair.Value.TotalGreenSpentOnAbaddon) > num)
                {
                    num = ((float)pair.Value.TotalValueOfKills + (float)pair.Value.TotalGreenSpentOnAbaddon);
                    index = pair.Key;
                }
            }
            return index;
        }

        public void AddDamage(float damage, int playerIndex)
        {
            // The lock covers both the lookup and the insert, so two callers going through these
            // locking Add methods cannot both create an entry for the same id.
            lock(currentLevelScores)
            {
                if (currentLevelScores.ContainsKey(playerIndex))
                {
                    currentLevelScores[playerIndex].AddDamage(damage);
                }
                else
                {
                    // A new entry starts with this damage as its first amount.
                    PlayerScore ps = new PlayerScore();
                    ps.AddDamage(damage);
                    currentLevelScores.Add(playerIndex, ps);
                }
            }
        }

        /// <summary>
        /// Counts one death in the level table, creating the entry if the id is new.
        /// </summary>
        public void AddDeath(int playerIndex)
        {
            lock (currentLevelScores)
            {
                if (currentLevelScores.ContainsKey(playerIndex))
                {
                    currentLevelScores[playerIndex].AddDeath();
                }
                else
                {
                    PlayerScore ps = new PlayerScore();
                    ps.AddDeath();
                    currentLevelScores.Add(playerIndex, ps);
                }
            }
        }

        /// <summary>
        /// Counts one kill without any kill value, creating the entry if the id is new.
        /// </summary>
        public void AddKill(int playerIndex)
        {
            lock (currentLevelScores)
            {
                if (currentLevelScores.ContainsKey(playerIndex))
                {
                    currentLevelScores[playerIndex].AddKill();
                }
                else
                {
                    PlayerScore ps = new PlayerScore();
                    ps.AddKill();
                    currentLevelScores.Add(playerIndex, ps);
                }
            }
        }

        /// <summary>
        /// Call this when a player starts shooting when there are no green points left.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="playerIndex"></param>
        public void AddGreenSpent(int value, int playerIndex)
        {
            // The amount adds to TotalGreenSpentOnAbaddon, which MostHonorable and MostValuable
            // rank on.
            lock (currentLevelScores)
            {
                if (currentLevelScores.ContainsKey(playerIndex))
                {
                    currentLevelScores[playerIndex].AddGreenSpent(value);
                }
                else
                {
                    PlayerScore ps = new PlayerScore();
                    ps.AddGreenSpent(value);
                    currentLevelScores.Add(playerIndex, ps);
                }
            }
        }

        /// <summary>
        /// Adds to the kill value that IsMVP, MostDestructive and MostValuable rank on.
        /// </summary>
        public void AddValueOfKill(int value, int playerIndex)
        {
            lock (currentLevelScores)
            {
                if (currentLevelScores.ContainsKey(playerIndex))
                {
                    currentLevelScores[playerIndex].AddKillValue(value);
                }
                else
                {
                    PlayerScore ps = new PlayerScore();
                    ps.AddKillValue(value);
                    currentLevelScores.Add(playerIndex, ps);
                }
            }
        }

        /// <summary>
        /// Records one kill and adds its value; each of the two calls takes the lock on its own.
        /// </summary>
        public void AddKill(int value, int playerIndex)
        {
            AddKill(playerIndex);
            AddValueOfKill(value, playerIndex);
        }

        /// <summary>
        /// Removes the player from both tables. The player's row in VersusScores stays.
        /// </summary>
        public void ClearPlayerScore(int index)
        {
            if (currentLevelScores.ContainsKey(index))
            {
                this.currentLevelScores.Remove(index);
            }
            if (this.totalScores.ContainsKey(index))
            {
                this.totalScores.Remove(index);
            }
        }

        /// <summary>
        /// Looks only at the current level and returns the live entry, so changes made through it
        /// show up in the table. Returns null when the id is absent.
        /// </summary>
        public PlayerScore GetPlayerScore(int index)
        {
            PlayerScore ps = null;
            if (currentLevelScores.ContainsKey(index))
            {
                ps = currentLevelScores[index];
            }
            return ps;
        }

        #region Sending Details Update Methods

        /// <summary>
        /// Host sends the client(s) the other player's scores for the level.
        /// </summary>
        public void WriteCurrentScorePacket(Microsoft.Xna.Framework.Net.PacketWriter writer, int id)
        {
            // Layout: type byte, id as one byte, damage as a float, then deaths, kills, kill value
            // and green spent as 32-bit ints; ReadCurrentScorePacket reads the fields back in this
            // order. The byte cast keeps only the low 8 bits of id, so 257 would be sent as 1.
            PlayerScore ps;
            if (currentLevelScores.ContainsKey(id))
            {
                ps = currentLevelScores[id];
                writer.Write((byte)PacketType.CurrentScorePacket);
                writer.Write((byte)id);
                writer.Write(ps.TotalDamage);
                writer.Write(ps.TotalDeaths);
                writer.Write(ps.TotalKills);
                writer.Write(ps.TotalValueOfKills);
                writer.Write(ps.TotalGreenSpentOnAbaddon);
            }
            else
            {
                // An unknown id is first added with an empty score, so the message is still
                // written and carries zeros.
                ps = new PlayerScore();
                currentLevelScores.Add(id, ps);
                writer.Write((byte)PacketType.CurrentScorePacket);
                writer.Write((byte)id);
                writer.Write(ps.TotalDamage);
                writer.Write(ps.TotalDeaths);
                writer.Write(ps.TotalKills);
                writer.Write(ps.TotalValueOfKills);
                writer.Write(ps.TotalGreenSpentOnAbaddon);
            }
        }

        /// <summary>
        /// Same layout under the total packet type. An id missing from totalScores writes nothing
        /// at all, not even the type byte.
        /// </summary>
        public void WriteTotalScorePacket(Microsoft.Xna.Framework.Net.PacketWriter writer, int id)
        {
            PlayerScore ps;
            if (totalScores.ContainsKey(id))
            {
                ps = totalScores[id];
                writer.Write((byte)PacketType.TotalScorePacket);
                writer.Write((byte)id);
                writer.Write(ps.TotalDamage);
                writer.Write(ps.TotalDeaths);
                writer.Write(ps.TotalKills);
                writer.Write(ps.TotalValueOfKills);
                writer.Write(ps.TotalGreenSpentOnAbaddon);
            }
        }

        #endregion

        #region Read Updated Scores
        /// <summary>
        /// Clients read the scores that are being sent from the host.
        /// </summary>
        public void ReadCurrentScorePacket(Microsoft.Xna.Framework.Net.PacketReader reader)
        {
            // Reading starts at the id, so the caller must already have read the type byte to pick
            // this method.
            int id = reader.ReadByte();
            // Received values replace the stored ones instead of adding to them, because the
            // writer sends the full current figures.
            if (!currentLevelScores.ContainsKey(id))
            {
                PlayerScore ps = new PlayerScore();
                ps.TotalDamage = reader.ReadSingle();
                ps.TotalDeaths = reader.ReadInt32();
                ps.TotalKills = reader.ReadInt32();
                ps.TotalValueOfKills = reader.ReadInt32();
                ps.TotalGreenSpentOnAbaddon = reader.ReadInt32();
                currentLevelScores.Add(id, ps);
            }
            else
            {
                currentLevelScores[id].TotalDamage = reader.ReadSingle();
                currentLevelScores[id].TotalDeaths = reader.ReadInt32();
                currentLevelScores[id].TotalKills = reader.ReadInt32();
                currentLevelScores[id].TotalValueOfKills = reader.ReadInt32();
                currentLevelScores[id].TotalGreenSpentOnAbaddon = reader.ReadInt32();
            }
        }

        public void ReadTotalScorePacket(Microsoft.Xna.Framework.Net.PacketReader reader)
        {
            // Same read as ReadCurrentScorePacket, applied to the totals table.
            int id = reader.ReadByte();
            if (!totalScores.ContainsKey(id))
            {
                PlayerScore ps = new PlayerScore();
                ps.TotalDamage = reader.ReadSingle();
                ps.TotalDeaths = reader.ReadInt32();
                ps.TotalKills = reader.ReadInt32();
                ps.TotalValueOfKills = reader.ReadInt32();
                ps.TotalGreenSpentOnAbaddon = reader.ReadInt32();
                totalScores.Add(id, ps);
            }
            else
            {
                totalScores[id].TotalDamage = reader.ReadSingle();
                totalScores[id].TotalDeaths = reader.ReadInt32();
                totalScores[id].TotalKills = reader.ReadInt32();
                totalScores[id].TotalValueOfKills = reader.ReadInt32();
                totalScores[id].TotalGreenSpentOnAbaddon = reader.ReadInt32();
            }
        }
        #endregion

        /// <summary>
        /// Empties both score tables; VersusScores is left as it is.
        /// </summary>
        public void Clear()
        {
            currentLevelScores.Clear();
            totalScores.Clear();
        }

    }

    /// <summary>
    /// Constant values grouped by name prefix. Const members are copied into calling code at
    /// compile time, so a change only takes effect where that code is rebuilt.
    /// </summary>
    public class Constants
    {
        public const int MAX_SPEED = 35;
        /// <summary>
        /// ANGULAR_TARGET_DISTANCE is smaller than ANGULAR_SLOW_DISTANCE.
        /// </summary>
        public const double ANGULAR_SLOW_DISTANCE = 0.31d;
        public const double ANGULAR_TARGET_DISTANCE = 0.01d;

        public const double AI_SHOOT_RADIUS = .1d;
        /// <summary>
        /// Equals π/2, about 1.5708.
        /// </summary>
        public const double AI_THRUST_RADIUS = Math.PI / 2;
        public const double AI_THRUST_RADIUS_SHOCKWAVE = 2.8559932595432795;

        public const int HUD_BAR_LENGTH = 300;
        public const int HUD_BAR_WIDTH = 10;

        public const float NORMAL_ZOOM = 0.2f;
        public const float MAX_ZOOM = 0.005f;
        public const float ZOOM_SPEED = 0.06f;
        public const float ZOOM_ACCEL = 0.001f;
        /// <summary>
        /// ZOOM_TARGET_THRESHOLD is just above ZOOM_SPEED (0.0601 against 0.06).
        /// </summary>
        public const float ZOOM_TARGET_THRESHOLD = 0.0601f;
        public const float ZOOM_SLOW_THRESHOLD = 0.1f;

        //Beam length
        public const float BeamLength = 100000;
        /// <summary>
        /// All depth values lie between 0 and 1, and BaseDepth and GateDepth share the value 0.4.
        /// </summary>
        public const float EnemyDepth = 0.5f;
        public const float PlayerDepth = 0.9f;
        public const float BaseDepth = 0.4f;
        public const float ProjectileDepth = 0.8f;
        public const float AllyDepth = 0.7f;
        public const float AnimSpriteDepth = 0.999f;
        public const float GateDepth = 0.4f;

        /// <summary>
        /// Each colour array has three entries, the same count as maxLevels. Their fourth
        /// components are 0.45 here and 0.15 in LevelColors2.
        /// </summary>
        public static readonly Vector4[] LevelColors1 = new Vector4[]{
                new Vector4(1f, 0f, 0f, 0.45f),
                new Vector4(0.9f, 0.9f, 0.98f, 0.45f),
                new Vector4(0.9f, 0.6f, 0.1f, 0.45f)
            };
        public static readonly Vector4[] LevelColors2 = new Vector4[]{
                new Vector4(1f, 0f, 0f, 0.15f),
                new Vector4(0.5f, 0.9f, 0.5f, 0.15f),
                new Vector4(1f, 0f, 0f, 0.15f)
            };

        /// <summary>
        /// Declared as a float; equals the entry count of each LevelColors array.
        /// </summary>
        public const float maxLevels = 3.0f;
    }
}
