/*
 * Serializes the game's SharedContent data types into built content. Each writer derives from
 * SharedWriter, which turns its short Reader name into the runtime reader's type name. Each Write
 * puts the fields out one after another with no names or tags, so the byte layout is fixed by the
 * order of the calls alone. Enums go out as ints, and nested objects and lists go through
 * WriteObject, which dispatches to the writer registered for each value's type, so the smaller
 * writers here also serve values that the larger ones contain.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using SharedContent;

namespace ContentPipeline
{
    /// <summary>
    /// Writes each SharedContent type in exactly the order its reader reads it; every writer names
    /// that reader.
    /// </summary>
    public abstract class SharedWriter<T> : ContentTypeWriter<T>
    {
        /// <summary>
        /// Only the short class name; GetRuntimeReader wraps it in the SharedContent namespace and
        /// assembly.
        /// </summary>
        protected abstract string Reader { get; }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            // For Reader "WeaponReader" this gives "SharedContent.WeaponReader, SharedContent", an
            // assembly-qualified name the runtime resolves when the asset is loaded, so renaming
            // or moving a reader breaks loading rather than the build.
            return "SharedContent." + Reader + ", SharedContent";
        }
    }

    [ContentTypeWriter]
    public class WeaponWriter : SharedWriter<WeaponAttributes>
    {
        protected override string Reader => "WeaponReader";

        protected override void Write(ContentWriter output, WeaponAttributes value)
        {
            // A field added, removed or moved here must change the same way in WeaponReader, as
            // nothing in the stream marks where one field ends and the next begins.
            output.Write(value.Name);
            output.Write(value.FileName);
            output.Write(value.ProjectileFileName);
            // Enums are stored as their int value, so reordering an enum's members changes what
            // already-built content means.
            output.Write((int)value.WeaponType);
            output.Write((int)value.ProjectileType);
            output.Write((int)value.DamageType);
            output.Write(value.ReloadTime);
            output.Write(value.Range);
            output.Write(value.SeekerRange);
            output.Write(value.TargetRange);
            output.Write(value.ProjectileSpeed);
            output.Write(value.ProjectileAccel);
            output.Write(value.AngularRandomness);
            output.Write(value.PositionalOffset);
            output.Write(value.EnergyUse);
            output.Write(value.DamageMultiplier);
            output.Write(value.Value);
            output.Write(value.Description);
        }
    }

    [ContentTypeWriter]
    public class ShipWriter : SharedWriter<ShipAttributes>
    {
        protected override string Reader => "ShipReader";

        protected override void Write(ContentWriter output, ShipAttributes value)
        {
            output.Write(value.Name);
            output.Write(value.FileName);
            output.Write(value.TurretName);
            output.Write(value.GunName);
            output.Write(value.Scale);
            output.Write(value.CollisionRadius);
            output.Write(value.RotationalSpeed);
            output.Write(value.Weight);
            output.Write(value.Thrust);
            output.Write(value.MaxArmor);
            output.Write(value.MaxShields);
            output.Write(value.MaxEnergy);
            output.Write(value.ShieldRechargeRate);
            output.Write(value.EnergyRechargeRate);
            // The counts come from the lists, so a count never disagrees with the vectors after it.
            output.Write(value.GunOffsets.Count);
            output.Write(value.TurretOffsets.Count);
            output.Write(value.EngineOffsets.Count);
            output.Write(value.CollisionRectOffsets.Count);
            // The power orb slot count sits between the list counts and the vectors, so it must be
            // read before any vector.
            output.Write(value.NumPowerOrbSlots);
            // The five lists follow each other with no separators. CollisionRectDimensions has no
            // count of its own, so the reader can only size it from one of the counts above. With
            // 2 gun, 1 turret, 0 engine and 3 rect offsets, 6 offset vectors come before the
            // dimensions.
            foreach (var list in new[] { value.GunOffsets, value.TurretOffsets, value.EngineOffsets, value.CollisionRectOffsets, value.CollisionRectDimensions })
                foreach (var v in list)
                    output.Write(v);
            output.Write((int)value.SizeType);
            output.Write(value.ShipValue);
            output.Write(value.Speed);
            output.Write(value.Description);
        }
    }

    [ContentTypeWriter]
    public class ProjectileWriter : SharedWriter<ProjectileAttributes>
    {
        protected override string Reader => "ProjectileReader";

        protected override void Write(ContentWriter output, ProjectileAttributes value)
        {
            output.Write(value.Name);
            output.Write(value.FileName);
            output.Write(value.ExpiryTime);
            output.Write(value.DamageStrength);
            output.Write(value.Scale);
            output.Write(value.CollisionRadius);
            output.Write(value.SplashDamageRadius);
            output.Write((int)value.ProjectileType);
            output.Write(value.Value);
        }
    }

    [ContentTypeWriter]
    public class PowerOrbWriter : SharedWriter<PowerOrbAttributes>
    {
        protected override string Reader => "PowerOrbReader";

        protected override void Write(ContentWriter output, PowerOrbAttributes value)
        {
            // The getters multiply by Level, so the stored base values are the getters over Level.
            float level = (int)value.Level;
            // Level goes out as an int, the same whole number the base values below are divided
            // by.
            output.Write((int)value.Level);
            output.Write((int)value.Type);
            output.Write(value.Color);
            // For Level 3 and a Damage getter of 30, 10 is stored, and the getter then gives 10 *
            // 3 = 30 again.
            output.Write(value.Damage / level);
            output.Write(value.MaxArmor / level);
            output.Write(value.MaxShield / level);
            output.Write(value.MaxEnergy / level);
            output.Write(value.EnergyRechargeRate / level);
            output.Write(value.ShieldRechargeRate / level);
            output.Write(value.Range / level);
            output.Write(value.Thrust / level);
            output.Write(value.RotationSpeed / level);
        }
    }

    [ContentTypeWriter]
    public class FormationDataWriter : SharedWriter<FormationData>
    {
        protected override string Reader => "FormationDataReader";

        protected override void Write(ContentWriter output, FormationData value)
        {
            // WriteObject tags each value with its type's writer index, so the reader has to read
            // these with ReadObject, not with a raw read.
            output.WriteObject(value.ShipTypes);
            output.WriteObject(value.NumberOfEachShipType);
            output.Write(value.FormationValue);
        }
    }

    [ContentTypeWriter]
    public class LevelDataWriter : SharedWriter<LevelData>
    {
        protected override string Reader => "LevelDataReader";

        protected override void Write(ContentWriter output, LevelData value)
        {
            output.Write(value.StartGatePos);
            output.Write(value.EndGatePos);
            output.Write(value.HasSupplyLines);
            output.Write(value.StartSupplyPos);
            output.Write(value.EndSupplyPos);
            // Lists and other objects here go through WriteObject, while vectors, flags and
            // numbers are written raw; the reader must use the matching kind of read for each
            // field.
            output.WriteObject(value.StationPositions);
            output.WriteObject(value.PossibleFormationFileNames);
            output.WriteObject(value.PossibleSupplyFormationFileNames);
            output.Write(value.FormationsToBeUsed);
            output.Write(value.SupplyFormationsToBeUsed);
            output.WriteObject(value.ScriptedSpawns);
            output.WriteObject(value.ScriptedCommunications);
            output.Write(value.SpawnValuePerSecond);
            output.Write(value.RandomSpawnStartTime);
            output.Write(value.CameraStartPos);
            output.WriteObject(value.StaticEntities);
            output.WriteObject(value.EnemyStartIndexes);
            output.WriteObject(value.SupplyStartIndexes);
            output.Write(value.SupplyEndIndex);
            output.Write(value.AbaddonMoveIndex);
            output.Write(value.AbaddonWarpIn);
            output.Write(value.AbaddonSpawnPos);
            // Stored as the enum's int value, like the other enums.
            output.Write((int)value.AbaddonMoveType);
            output.Write(value.RandomGateSpawns);
            output.Write(value.RandomNonGateSpawns);
            output.Write(value.RandomGateSpawnStartTime);
            output.Write(value.RandomNonGateSpawnStartTime);
            output.Write(value.SpawnValueSecondsPerIncrease);
        }
    }

    [ContentTypeWriter]
    public class ScriptedSpawnWriter : SharedWriter<ScriptedSpawn>
    {
        protected override string Reader => "ScriptedSpawnReader";

        protected override void Write(ContentWriter output, ScriptedSpawn value)
        {
            output.Write(value.Time);
            output.Write(value.Position);
            output.Write(value.FormationFileName);
            output.Write(value.IsSupply);
        }
    }

    [ContentTypeWriter]
    public class ScriptedCommWriter : SharedWriter<ScriptedCommunication>
    {
        protected override string Reader => "ScriptedCommReader";

        protected override void Write(ContentWriter output, ScriptedCommunication value)
        {
            output.Write(value.Time);
            output.Write((int)value.Face);
            output.Write(value.Text);
        }
    }

    [ContentTypeWriter]
    public class StaticEntityWriter : SharedWriter<StaticEntity>
    {
        protected override string Reader => "StaticEntityReader";

        protected override void Write(ContentWriter output, StaticEntity value)
        {
            output.Write(value.Position);
            output.Write((int)value.Type);
        }
    }

    [ContentTypeWriter]
    public class ConversationWriter : SharedWriter<Conversation>
    {
        protected override string Reader => "ConversationReader";

        protected override void Write(ContentWriter output, Conversation value)
        {
            // Both go through WriteObject, so each entry is written by the writer registered for
            // its type.
            output.WriteObject(value.Faces);
            output.WriteObject(value.dialogues);
        }
    }

    [ContentTypeWriter]
    public class DialogueWriter : SharedWriter<Dialogue>
    {
        protected override string Reader => "DialogueReader";

        protected override void Write(ContentWriter output, Dialogue value)
        {
            // Face goes through WriteObject here, while ScriptedCommWriter stores its Face as an
            // int, so the two fields need different reads.
            output.WriteObject(value.Face);
            output.Write(value.Text);
            output.WriteObject(value.RemoveFaces);
            output.Write(value.Distortion);
        }
    }
}
