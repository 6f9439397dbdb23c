/*
 * Turns a compiled level content stream back into a LevelData object for the XNA content pipeline.
 * Vectors, booleans and integers are read directly from the ContentReader. Lists go through
 * ReadObject, which hands each element to the reader registered for its type, such as
 * ScriptedSpawn or StaticEntity.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedContent
{
    /// <summary>
    /// Rebuilds a LevelData; every field is read in writer order, so the list and count fields must
    /// stay in sequence.
    /// </summary>
    public class LevelDataReader : ContentTypeReader<LevelData>
    {
        /// <summary>
        /// existingInstance is ignored, so every load builds a new LevelData and nothing carries
        /// over between calls.
        /// </summary>
        protected override LevelData Read(Microsoft.Xna.Framework.Content.ContentReader input, LevelData existingInstance)
        {
            // Object initializer assignments run top to bottom, which keeps each read in stream
            // order; a swapped line would shift every later value into the wrong property.
            // AbaddonMoveType is stored as an Int32 and cast, so an out-of-range number still
            // loads without error.
            return new LevelData
            {
                StartGatePos = input.ReadVector2(),
                EndGatePos = input.ReadVector2(),
                HasSupplyLines = input.ReadBoolean(),
                StartSupplyPos = input.ReadVector2(),
                EndSupplyPos = input.ReadVector2(),
                StationPositions = input.ReadObject<List<Vector2>>(),
                PossibleFormationFileNames = input.ReadObject<List<String>>(),
                PossibleSupplyFormationFileNames = input.ReadObject<List<String>>(),
                FormationsToBeUsed = input.ReadInt32(),
                SupplyFormationsToBeUsed = input.ReadInt32(),
                ScriptedSpawns = input.ReadObject<List<ScriptedSpawn>>(),
                ScriptedCommunications = input.ReadObject<List<ScriptedCommunication>>(),
                SpawnValuePerSecond = input.ReadInt32(),
                RandomSpawnStartTime = input.ReadInt32(),
                CameraStartPos = input.ReadVector2(),
                StaticEntities = input.ReadObject<List<StaticEntity>>(),
                EnemyStartIndexes = input.ReadObject<List<int>>(),
                SupplyStartIndexes = input.ReadObject<List<int>>(),
                SupplyEndIndex = input.ReadInt32(),
                AbaddonMoveIndex = input.ReadInt32(),
                AbaddonWarpIn = input.ReadBoolean(),
                AbaddonSpawnPos = input.ReadVector2(),
                AbaddonMoveType = (AbaddonMovement)input.ReadInt32(),
                RandomGateSpawns = input.ReadBoolean(),
                RandomNonGateSpawns = input.ReadBoolean(),
                RandomGateSpawnStartTime = input.ReadInt32(),
                RandomNonGateSpawnStartTime = input.ReadInt32(),
                SpawnValueSecondsPerIncrease = input.ReadInt32()
            };
        }
    }
}
