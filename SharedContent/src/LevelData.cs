/*
 * Plain data structs describe a level: gate and supply positions, station positions, candidate
 * formation file names with how many of each to use, time-keyed scripted spawns and messages,
 * random spawn timings, camera start, static entities and several index lists. Every member is a
 * stored value with no logic, so any rules on these values live in the code that fills or reads
 * them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace SharedContent
{
    /// <summary>
    /// Pairs a Time with a Position and a formation file name; IsSupply is a plain flag that
    /// nothing in this struct acts on.
    /// </summary>
    public struct ScriptedSpawn
    {
        public int Time { get; set; }
        public Vector2 Position { get; set; }
        public string FormationFileName { get; set; }
        public bool IsSupply { get; set; }
    }
    /// <summary>
    /// Pairs a Time with a CommunicationFace and the Text to show.
    /// </summary>
    public struct ScriptedCommunication
    {
        public int Time { get; set; }
        public CommunicationFace Face { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Formation lists are private with no accessors, so only the file-name lists and counts are
    /// exposed to callers.
    /// </summary>
    public struct LevelData
    {
        /// <summary>
        /// Because LevelData is a struct, copying it copies the list references, so two copies
        /// share and change the same lists.
        /// </summary>
        private List<FormationData> formations;
        public Vector2 StartGatePos { get; set; }
        public Vector2 EndGatePos { get; set; }
        public bool HasSupplyLines { get; set; }
        public Vector2 StartSupplyPos { get; set; }
        public Vector2 EndSupplyPos { get; set; }
        public List<Vector2> StationPositions { get; set; }
        public List<string> PossibleFormationFileNames { get; set; }
        private List<FormationData> supplyFormations;
        public List<string> PossibleSupplyFormationFileNames { get; set; }
        /// <summary>
        /// How many formations to pick from the possible file names. Nothing here checks it against
        /// the list length.
        /// </summary>
        public int FormationsToBeUsed { get; set; }
        /// <summary>
        /// Counterpart of FormationsToBeUsed for PossibleSupplyFormationFileNames, also unchecked
        /// against that list's length.
        /// </summary>
        public int SupplyFormationsToBeUsed { get; set; }
        public List<ScriptedSpawn> ScriptedSpawns { get; set; }
        public List<ScriptedCommunication> ScriptedCommunications { get; set; }
        public int SpawnValuePerSecond { get; set; }
        public int RandomSpawnStartTime { get; set; }
        public Vector2 CameraStartPos { get; set; }
        public List<StaticEntity> StaticEntities { get; set; }
        /// <summary>
        /// Plain int indexes; nothing in this struct checks them against the bounds of any list.
        /// </summary>
        public List<int> EnemyStartIndexes { get; set; }
        public List<int> SupplyStartIndexes { get; set; }
        public int SupplyEndIndex { get; set; }
        public int AbaddonMoveIndex { get; set; }
        public bool AbaddonWarpIn { get; set; }
        public Vector2 AbaddonSpawnPos { get; set; }
        public AbaddonMovement AbaddonMoveType { get; set; }
        public bool RandomGateSpawns { get; set; }
        public bool RandomNonGateSpawns { get; set; }
        public int RandomGateSpawnStartTime { get; set; }
        public int RandomNonGateSpawnStartTime { get; set; }
        public int SpawnValueSecondsPerIncrease { get; set; }
    }
}
