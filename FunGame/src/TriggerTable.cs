/*
 * Turns a table of pipe-separated story rows into named triggers and decides which of them fire.
 * Initialize must run first: it parses every row into a Trigger with its dependencies, flags,
 * action handlers bound by method name on this object, and parameters. AttemptTrigger is the
 * single gate for firing. It checks each dependency against the time since the other trigger
 * fired, then the trigger's own conditions, and only then stamps the fire times and executes.
 * UpdateTriggers sends every non-explicit trigger through that gate, and ResetTriggers clears the
 * fired state while keeping the parsed triggers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FunGame
{
    /// <summary>
    /// The story script. Scene.Update calls UpdateTriggers every frame; explicit triggers fire only
    /// from the named calls elsewhere (docking, menus, purchases, abilities, conversation end).
    /// </summary>
    public partial class TriggerSystem
    {
        /// <summary>
        /// name | dependencies ("Name+seconds" of scene time since it fired, "!Name" not fired) |
        /// E explicit, R repeats | actions | conversation or formation | number (Time, Time2) | x,y
        /// </summary>
        static readonly string[] table =
        {
            // Level 1: the first wave starts on undocking; a wave is gone when its window closes
            // and its ships are dead. Then the first dock and its purchases, the repair, warp-out.
            "Level0_CameraArrive_1|||SetConversation|Level0_1",
            "Level0_CameraArrive_2|Level0_CameraArrive_1+1||SetConversation SetShipUndock|Level0_1_1",
            "FirstUndock|Level0_CameraArrive_2+1||SetConversation StartSpawning|Level0_2|8000",
            "Level0_TickMarks1|FirstUndock+1||SetConversation StartSpawning|Level0_3|8000",
            "Level0_TickMarks2|Level0_TickMarks1+10",
            "EnemiesDestroyed1|Level0_TickMarks1+1||SetConversation|Level0_4",
            "SpawnEnemies|EnemiesDestroyed1+2||SetConversation StartSpawning|Level0_Strafe|8000",
            "LBAbility|SpawnEnemies+1||SetConversation StartSpawning|Level0_5|8000",
            "Sensor|LBAbility+1||SetConversation StartSpawning|Level0_6|8000",
            "EnemiesDestroyed2|Sensor+1||SetConversation|Level0_7",
            "EnemiesDestroyed3|EnemiesDestroyed2+3||SetConversation|Level0_8",
            "FirstDock|EnemiesDestroyed3|E|SetConversation SetPlayerMoney|Level0_9|50000",
            "ValkyriePurchase|FirstDock|ER",
            "ValkyriePurchase2|FirstDock,!ValkyriePurchased|ER|SetConversation|Level0_Valk",
            "ValkyriePurchased|FirstDock|E|SetConversation|Level0_10",
            "BeamPurchased|ValkyriePurchased|E|SetConversation|Level0_11",
            "AbaddonPurchase|BeamPurchased|ER",
            "AbaddonPurchase2|BeamPurchased,!AbaddonPurchased|ER|SetConversation|Level0_Abaddon",
            "AbaddonPurchased|BeamPurchased|E|SetConversation|Level0_11_1",
            "EnemiesDestroyed2b|AbaddonPurchased+2||StartSpawning||8000",
            "EnemiesDestroyed4|EnemiesDestroyed2b+1||SetConversation|Level0_12",
            "EnemiesDestroyedDelay|EnemiesDestroyed4+3",
            "AbaddonRepair|EnemiesDestroyedDelay|E|StartSpawning||8000",
            "EnemiesDestroyed5|AbaddonRepair+1",
            "SecondDock|EnemiesDestroyed5|E|SetConversation|Level0_13",
            "LastConvoEnd|SecondDock|E|EndTutorialWarpOut",
            "WarpOut|LastConvoEnd+1||AbaddonWarpOut",
            // Level 2: abilities on the way to the station, the station, the alien.
            "Level1_CameraArrive_1|||SetConversation|Level1_1",
            "Level1_CameraArrive_2|Level1_CameraArrive_1+1||SetConversation SetShipUndock|Level1_2",
            "Level1_Convo2|Level1_CameraArrive_2+20||SetConversation|Level1_3",
            "Recall|Level1_Convo2|E",
            "Level1_Convo3|Recall+5||SetConversation|Level1_4",
            "Afterburner|Level1_Convo3+30||SetConversation|Level1_Afterburner",
            "Sensor2|Afterburner+30||SetConversation|Level1_SensorAmplifier",
            "BothAbilities|Sensor2+30||SetConversation|Level1_5",
            "PowerOrb|Level1_CameraArrive_1|E|SetConversation|Level1_PowerOrb",
            "GreenMatter|Level1_CameraArrive_1||SetConversation|Level1_GreenMatter",
            "StationArrive|Level1_CameraArrive_2||SetConversation StationLevel2Camera|Level1_Station",
            "StationArrive2|StationArrive+3||AbaddonBeginFire",
            "StationDamaged|StationArrive||SetConversation|Level1_invuln",
            "StationDestroyed|StationArrive",
            "Level1_Death|StationDestroyed+2||SetConversation|Level1_Death",
            "SpawnMegaCarrier|Level1_Death+5||SpawnFormation|Formations/AlienFormation||25000,15000",
            "FinalConvo|SpawnMegaCarrier+5||SetConversation|Level1_6",
            "WarpAway|FinalConvo+1||EndLevel2Camera",
            "FinalDock|FinalConvo|E",
            "DockSuccess|FinalDock||AbaddonWarpOut",
            // Level 3: the journey to the gate.
            "Level2_CameraArrive_1|||SetConversation|Level2_1",
            "Level2_CameraArrive_2|Level2_CameraArrive_1+1||SetConversation SetShipUndock|Level2_2",
            "Level2_CameraArrive_3|Level2_CameraArrive_2+30||SetConversation|Level2_3",
            "Level2_Halfway|Level2_CameraArrive_3||SetConversation|Level2_3_1",
            "GateArrive|Level2_CameraArrive_3||SetConversation|Level2_4",
            "GateArrive2|GateArrive+2||SetConversation|Level2_5",
            "Level2_End|GateArrive2||AbaddonWarpOut",
            // Level 4: three spawn waves.
            "Level3_CameraArrive_1|||SetConversation SetShipUndock SetStoryModeTime|Level3_1|360",
            "Level3_Spawn1|Level3_CameraArrive_1+20||SetConversation StartSpawning|Level3_S1|30000",
            "Level3_Spawn2|Level3_Spawn1+60||SetConversation StartSpawning|Level3_S2|30000",
            "Level3_Spawn3|Level3_Spawn2+60||SetConversation StartSpawning|Level3_S3|30000",
            "Level3_EndSpawn|Level3_Spawn3+30",
            "Level3_EndConvo|Level3_EndSpawn||SetConversation|Level3_2",
            "Level3_Dock|Level3_EndConvo||AbaddonWarpOut",
            // Level 5: the heavy ship that must be crippled.
            "Level4_CameraArrive_1|||SetConversation SetShipUndock|Level4_1",
            "Level4_CameraArrive_2|Level4_CameraArrive_1+1||Level5Camera",
            "Level4_CameraArrive_3|Level4_CameraArrive_2+1||SetConversation|Level4_2",
            "Level4_EnemyDamaged|Level4_CameraArrive_3||SetConversation|Level4_3",
            "Level4_EnemyDamaged2|Level4_EnemyDamaged+2",
            "Level4_End|Level4_EnemyDamaged2||AbaddonWarpOut",
            // Level 6: hold the allied station until the commander arrives.
            "Level5_CameraArrive_1|||SetConversation SetStoryModeTime Level6Camera SetShipUndock|Level5_1|415",
            "Level5_CameraArrive_2|Level5_CameraArrive_1+1||SetConversation|Level5_1_2",
            "Level5_EnemiesDestroyed|Level5_CameraArrive_2||SetConversation|Level5_2",
            "Level5_CommanderWarpIn|Level5_CameraArrive_2||Level6Camera2",
            "Level5_CommanderWarpIn2|Level5_CommanderWarpIn+1||SetConversation|Level5_3",
            "Level5_End|Level5_CommanderWarpIn2,Level5_EnemiesDestroyed||AbaddonWarpOut",
            // Level 7: three capital ships escaping through warp fail the level (IsLevelFail).
            "Level6_CameraArrive_1|||SetConversation SetStoryModeTime Level7Camera SetShipUndock|Level6_1|360",
            "Level6_CameraArrive_2|Level6_CameraArrive_1+1||SetConversation AbaddonCamera|Level6_2",
            "Level6_Escape1|Level6_CameraArrive_1,!Level6_End|E|SetConversation Level7CameraEscape|Level6_Escape1",
            "Level6_Escape2|Level6_Escape1+1,!Level6_End|E|SetConversation Level7CameraEscape|Level6_Escape2",
            "Level6_Escape3|Level6_Escape2+1,!Level6_End|E|SetConversation Level7CameraEscape|Level6_Escape3",
            "Level6_Escape3_2|Level6_Escape3+1",
            "Level6_EnemiesDestroyed|Level6_CameraArrive_2,!Level6_Escape3||SetConversation|Level6_3",
            "Level6_End|Level6_EnemiesDestroyed||AbaddonWarpOut",
            // Level 8: the station, the Aurin bomb, the alien; its destruction wins (IsLevelSuccess).
            "Level7_CameraArrive_1|||SetConversation|Level7_1",
            "Level7_CameraArrive_2|Level7_CameraArrive_1+1||SetConversation SetShipUndock|Level7_1_2",
            "StationDestroyed8|Level7_CameraArrive_2||SetConversation ExplodeAurin|Level7_2",
            "AurinDestroyed1|StationDestroyed8+1||SetConversation|Level7_3",
            "AurinDestroyed2|AurinDestroyed1+2||EndLevel8Camera",
            "Level7_CameraArrive_3|AurinDestroyed2+1||SetConversation|Level7_4",
            "MegaWarpIn|Level7_CameraArrive_3+1||SpawnFormation|Formations/AlienFormation||-25000,9500",
            "MegaWarpIn2|MegaWarpIn+3||DamageAllAbaddonTurrets",
            "MegaWarpIn2_2|MegaWarpIn2+1||AbaddonCamera",
            "MegaWarpIn3|MegaWarpIn2_2+3||ResetPlayerShip",
            "MegaWarpIn4|MegaWarpIn3+1||AbaddonBeginFire",
            "MegaWarpIn5|MegaWarpIn4+1||SetConversation|Level7_5",
            "AlienDestroyed1|MegaWarpIn5+1",
        };

        /// <summary>
        /// Builds one Trigger per table row, keyed by the row's first field. A number that fails to
        /// parse, or an action name with no matching method, throws here, before any trigger can
        /// fire.
        /// </summary>
        public void Initialize()
        {
            triggers.Clear();
            foreach (string row in table)
            {
                // Appending six bars guarantees at least seven fields, so short rows need no
                // bounds checks. "Level0_TickMarks2|Level0_TickMarks1+10" becomes eight fields
                // with f[2] through f[6] empty, and any surplus fields are ignored.
                string[] f = (row + "||||||").Split('|');
                Trigger trigger = new Trigger();
                // Dependencies are comma-separated and an empty field yields none. So a row like
                // "Level0_CameraArrive_1|||..." depends on nothing and fires on the first attempt
                // whose conditions hold.
                foreach (string d in f[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Each entry is an optional '!', a trigger name and an optional '+seconds'.
                    // "!Level6_End" gives name Level6_End, delay 0, negated; "Level6_Escape1+1"
                    // gives name Level6_Escape1, delay 1, always measured in scene time.
                    string[] p = d.TrimStart('!').Split('+');
                    trigger.AddDependency(new Dependency(p[0], p.Length > 1 ? double.Parse(p[1]) : 0, TimeType.Scene, d[0] == '!'));
                }
                // Flags are found with Contains. "E" marks a trigger that UpdateTriggers skips,
                // "R" one that may fire again after firing, and "ER" both.
                trigger.Explicit = f[2].Contains("E");
                trigger.RepeatAction = f[2].Contains("R");
                // Each space-separated action name is bound to the method of that name on this
                // object, and handlers are added in the row's order. An empty field adds none, so
                // such a row only records that it fired, which other rows can depend on.
                foreach (string action in f[3].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    trigger.ActionTriggered += (Trigger.AbaddonTriggerDelegate)Delegate.CreateDelegate(typeof(Trigger.AbaddonTriggerDelegate), this, action);
                // An absent field gives an empty string here, not null.
                trigger.ExecutionParameters.ConversationName = f[4];
                // The number field feeds both Time and Time2 from the same text, so it must be an
                // integer. "8000" gives 8000.0 and 8000, while a fraction would make int.Parse
                // throw.
                if (f[5] != "")
                {
                    trigger.ExecutionParameters.Time = double.Parse(f[5]);
                    trigger.ExecutionParameters.Time2 = int.Parse(f[5]);
                }
                if (f[6] != "")
                {
                    // The position field is two comma-separated floats: "-25000,9500" gives
                    // Vector2(-25000, 9500).
                    string[] v = f[6].Split(',');
                    trigger.ExecutionParameters.Vector2 = new Vector2(float.Parse(v[0]), float.Parse(v[1]));
                }
                // Assigning through the indexer means a repeated name would silently replace the
                // earlier row's trigger.
                triggers[f[0]] = trigger;
            }
        }

        /// <summary>
        /// Fires the named trigger when its dependencies and conditions hold, once unless it
        /// repeats. Returns whether it fired.
        /// </summary>
        public bool AttemptTrigger(string name, Scene scene, string purchaseString, string menuName)
        {
            Trigger trigger;
            // An unknown name, or a trigger that has fired and does not repeat, is refused before
            // any time or condition is read.
            if (!triggers.TryGetValue(name, out trigger) || (trigger.Triggered && !trigger.RepeatAction))
                return false;
            // Without a scene, the last recorded scene time is reused. A call from a menu
            // therefore measures delays against the time of the last call that passed a scene.
            if (scene != null)
                sceneTime = scene.Time;
            foreach (Dependency dependency in trigger.Dependencies)
            {
                Trigger other;
                // A dependency is met when the named trigger exists, has fired, and at least the
                // delay has passed since then. With "Level0_TickMarks1+10" and a fire at scene
                // time 12, it fails at 21.9 and holds from 22.
                bool done = triggers.TryGetValue(dependency.TriggerName, out other) && other.Triggered &&
                    (dependency.TimeType == TimeType.Scene ? sceneTime - other.SceneTriggerTime : gameTime - other.GlobalTriggerTime) >= dependency.TimeDistance;
                // Comparing with Not covers both kinds: a plain dependency refuses when unmet, and
                // a negated one refuses when met. So "!ValkyriePurchased" lets its row fire only
                // until that purchase has fired.
                if (done == dependency.Not)
                    return false;
            }
            // Conditions are checked after dependencies. A refusal at either step changes nothing,
            // so the trigger can be attempted again later.
            if (!trigger.CheckConditions(name, gameData, playerData, scene, purchaseString, menuName))
                return false;
            // The fire is stamped before the actions run. These times are what dependents measure
            // their delays from. For a repeating trigger, each new fire moves them forward and
            // restarts its dependents' delays.
            trigger.Triggered = true;
            trigger.GlobalTriggerTime = gameTime;
            trigger.SceneTriggerTime = sceneTime;
            // A call without a scene leaves the scene from an earlier fire in the parameters.
            if (scene != null)
                trigger.ExecutionParameters.Scene = scene;
            trigger.Execute();
            return true;
        }

        /// <summary>
        /// True only for a known trigger that has fired since the last reset.
        /// </summary>
        public bool TriggerExecuted(string name)
        {
            Trigger trigger;
            return triggers.TryGetValue(name, out trigger) && trigger.Triggered;
        }

        /// <summary>
        /// Clears fired state and stamps times with double.MaxValue but keeps the parsed triggers,
        /// flags and handlers, so the story can restart without calling Initialize again. Scene
        /// time restarts at 0, while game time is left as it is.
        /// </summary>
        public void ResetTriggers()
        {
            foreach (Trigger trigger in triggers.Values)
            {
                trigger.Triggered = false;
                trigger.GlobalTriggerTime = trigger.SceneTriggerTime = double.MaxValue;
            }
            sceneTime = 0;
        }

        /// <summary>
        /// Tries every non-explicit trigger with an empty purchase and menu. A trigger that fires
        /// during this pass can enable a zero-delay dependent that is enumerated after it in the
        /// same pass; otherwise the dependent waits for a later call.
        /// </summary>
        public void UpdateTriggers(Scene scene)
        {
            foreach (KeyValuePair<string, Trigger> pair in triggers)
                if (!pair.Value.Explicit)
                    AttemptTrigger(pair.Key, scene, "", "");
        }
    }
}
