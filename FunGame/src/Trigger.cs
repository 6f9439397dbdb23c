/*
 * Defines story-mode triggers: each Trigger pairs a list of Dependency records and two trigger
 * times with an args payload and an event. CheckConditions decides, by hard-coded trigger name,
 * whether that name's condition currently holds. It branches on the story level, then on the name,
 * and reads scene, camera, cash, docking and purchase state. Any name it does not know, and any
 * call outside Story mode, yields false. Execute raises the event with ExecutionParameters; within
 * this class the dependencies, times and flags are only stored, and nothing here reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    /// <summary>
    /// Refers to another trigger by name, with a time distance, a TimeType and a Not flag; nothing
    /// in this file interprets these values.
    /// </summary>
    public struct Dependency
    {
        public TimeType TimeType;
        public double TimeDistance;
        public string TriggerName;
        public bool Not;
        /// <summary>
        /// Arguments come in name, time, type, not order, which differs from the field order.
        /// </summary>
        public Dependency(string triggName, double time, TimeType tType, bool not)
        {
            TimeType = tType;
            TimeDistance = time;
            TriggerName = triggName;
            Not = not;
        }
    }
    /// <summary>
    /// Payload handed to every ActionTriggered handler; its properties stay null or zero until set.
    /// </summary>
    public struct AbaddonTriggerArgs
    {
        public Scene Scene
        {
            get;
            set;
        }

        public string ConversationName
        {
            get;
            set;
        }

        public Texture2D Texture
        {
            get;
            set;
        }

        public double Time
        {
            get;
            set;
        }

        public int Time2
        {
            get;
            set;
        }

        public Vector2 Vector2
        {
            get;
            set;
        }
    }
    public class Trigger
    {
        /// <summary>
        /// Triggered, RepeatAction and Explicit are plain public flags; this class never reads them
        /// or changes them after initialisation.
        /// </summary>
        public bool Triggered = false;
        public delegate void AbaddonTriggerDelegate(AbaddonTriggerArgs args);
        public bool RepeatAction;

        /// <summary>
        /// Private backing delegate for ActionTriggered, so only Execute can invoke the handlers.
        /// </summary>
        AbaddonTriggerDelegate actionTriggered;

        public bool Explicit;

        /// <summary>
        /// The custom accessors forward subscriptions to the private delegate; adding the same
        /// handler twice makes it run twice.
        /// </summary>
        public event AbaddonTriggerDelegate ActionTriggered 
        {
            add { actionTriggered += value; }
            remove { actionTriggered -= value; }            
        }
        List<Dependency> dependencies = new List<Dependency>();

        /// <summary>
        /// Returns the live list, not a copy, so changes made through it affect this trigger just
        /// as AddDependency does.
        /// </summary>
        public List<Dependency> Dependencies
        {
            get { return dependencies; }
        }
        /// <summary>
        /// used for triggers keyed off of global game
        /// time.
        /// </summary>
        public double GlobalTriggerTime = double.MaxValue;
        /// <summary>
        /// used for triggers keyed off of scene time
        /// </summary>
        public double SceneTriggerTime = double.MaxValue;

        /// <summary>
        /// A public field rather than a property, so callers can set its struct properties in
        /// place, for example trigger.ExecutionParameters.Time = 5; through a property, that
        /// assignment would not compile.
        /// </summary>
        public AbaddonTriggerArgs ExecutionParameters = new AbaddonTriggerArgs();

        public Trigger()
        {

        }

        /// <summary>
        /// Duplicates are not filtered out.
        /// </summary>
        public void AddDependency(Dependency dependency)
        {
            dependencies.Add(dependency);
        }

        /// <summary>
        /// Story levels are matched on CurrentLevel, while trigger names carry a prefix one lower:
        /// Level0_ names are checked when CurrentLevel is 1, and Level7_ names when it is 8. Most
        /// branches read scene without a null check, so scene must be non-null for those names in
        /// Story mode. purchaseString is searched with Contains, and menuName names the current
        /// buy-menu tab.
        /// </summary>
        public bool CheckConditions(string TriggerName, GameData localGameData, 
            PlayerData localPlayerData, Scene scene, string purchaseString, string menuName)
        {
            // In Story mode, a destroyed player base makes every trigger false.
            if (scene != null && scene.PlayerBase != null && localGameData.GameMode == GameMode.Story &&
                scene.PlayerBase.Destroyed )
                return false;
            if (localGameData.GameMode == GameMode.Story && localGameData.CurrentLevel == 1)
            {
                // CameraArrive_1 needs the spawner to be initialised and the shared camera to have
                // arrived. While the spawner is not initialised, the name matches nothing below
                // and the method returns false. The same pattern recurs in every level block.
                if (TriggerName == "Level0_CameraArrive_1" && scene.Spawner.Initialized)
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level0_CameraArrive_2")
                    return true;
            
                if (TriggerName == "FirstUndock")
                {
                    return !scene.PlayerDocked;
                }
                // These wave-clear names hold only when no enemy ships remain and the spawner
                // reports Dead, so a wave still waiting to spawn does not count as cleared.
                if (TriggerName == "EnemiesDestroyed1" || TriggerName == "EnemiesDestroyed2" ||
                    TriggerName == "EnemiesDestroyed4" || TriggerName == "LBAbility" ||
                    TriggerName == "Sensor" || TriggerName == "Level0_TickMarks1" ||
                    TriggerName == "EnemiesDestroyed5" || TriggerName == "EnemiesDestroyed2b")
                {
                    return (scene.EnemyShips.Count == 0 && scene.Spawner.SpawnState == SpawnState.Dead);
                }
                // Unconditional names hold as soon as they are checked; this method places no
                // condition on them.
                if (TriggerName == "EnemiesDestroyed3" || TriggerName == "EnemiesDestroyedDelay")
                {
                    return true;
                }
                if (TriggerName == "FirstDock")
                {
                    return true;
                }
                if (TriggerName == "Level0_TickMarks2")
                {
                    return true;
                }
               
                if (TriggerName == "ValkyriePurchase")
                {
                    // menuName names the active buy tab; the paired "2" trigger is its negation, firing
                    // when the player leaves that tab.
                    return menuName == "Ships";
                }
                if (TriggerName == "ValkyriePurchase2")
                {
                    return menuName != "Ships";
                }
                if (TriggerName == "ValkyriePurchased")
                {
                    return purchaseString.Contains("Valkyrie");
                }

                // BeamPurchase2 is the exact negation of BeamPurchased. With menuName "FixedGuns"
                // and a purchaseString containing "Beam", BeamPurchased is true and BeamPurchase2
                // false; leaving that tab flips both.
                if (TriggerName == "BeamPurchase2")
                {
                    return menuName != "FixedGuns" || !purchaseString.Contains("Beam");
                }
                if (TriggerName == "BeamPurchased")
                {
                    return menuName == "FixedGuns" && (purchaseString.Contains("Beam"));
                }
                if (TriggerName == "AbaddonPurchase")
                {
                    return menuName == "AbaddonRepair";
                }
                if (TriggerName == "AbaddonPurchase2")
                {
                    return menuName != "AbaddonRepair";
                }
                // Any purchase whose string contains Turret counts, whatever tab is open.
                if (TriggerName == "AbaddonPurchased")
                {
                    return (purchaseString.Contains("Turret"));
                }
                if (TriggerName == "SpawnEnemies")
                {
                    return true;
                }
                // Substring match: every name containing AbaddonRepair holds. The exact names
                // checked above take priority, since they return first.
                if (TriggerName.Contains("AbaddonRepair"))
                {
                    return true;
                }
                if (TriggerName == "LastConvoEnd")
                {
                    return true;
                }
                if (TriggerName ==  "WarpOut")
                {
                    return true;
                }
                // Needs strictly more than 10000 current cash; exactly 10000 is not enough.
                if (TriggerName == "TurretRepair")
                {
                    return (scene.LocalPlayerData.CurrentCash > 10000f);
                }
                if (TriggerName == "TurretRepair2")
                {
                    return true;
                }
                if (TriggerName == "SecondDock")
                {
                    return (scene.PlayerDocked);
                }
            }
            if (localGameData.GameMode == GameMode.Story && localGameData.CurrentLevel == 2)
            {
                if (TriggerName == "Level1_CameraArrive_1" && scene.Spawner.Initialized)
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level1_CameraArrive_2")
                    return true;
                if (TriggerName == "Level1_Convo2")
                    return true;
                if (TriggerName == "Level1_Death")
                    return true;
                if (TriggerName == "Level1_Convo3")
                    return true;
                // Substring checks: any name containing these words holds at this level, including
                // variants with suffixes.
                if (TriggerName.Contains("Afterburner"))
                    return true;
                if (TriggerName.Contains("Recall"))
                    return true;
                if (TriggerName.Contains("Sensor2"))
                    return true;
                if (TriggerName.Contains("Invuln"))
                    return true;
                if (TriggerName == "BothAbilities")
                    return true;
                if (TriggerName == "PowerOrb")
                    return true;
                if (TriggerName == "SpawnMegaCarrier" || TriggerName == "FinalConvo" ||
                    TriggerName == "WarpAway" || TriggerName == "FinalDock" || TriggerName == "DockSuccess")
                    return true;
                if (TriggerName == "StationDestroyed")
                {
                    // Both station triggers require IsCreated first, so they stay false before the
                    // enemy station exists.
                    return scene.EnemyStation.IsCreated && scene.EnemyStation.IsDestroyed();
                }
                if (TriggerName == "StationDamaged")
                {
                    return scene.EnemyStation.IsCreated && scene.EnemyStation.IsPartsDestroyed();
                }
                // Both arrival names read PlayerBase.HasArrived, so they become true together.
                if (TriggerName == "StationArrive" || TriggerName == "StationArrive2")
                {
                    return scene.PlayerBase.HasArrived;
                }
                if (TriggerName == "GreenMatter")
                {
                    // Needs strictly more than 250000 current cash.
                    return scene.LocalPlayerData.CurrentCash > 250000;
                }
                
            }
            if (localGameData.GameMode == GameMode.Story && localGameData.CurrentLevel == 3)
            {
                if (TriggerName == "Level2_CameraArrive_1" && scene.Spawner.Initialized)
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level2_CameraArrive_2")
                    return true;
                if (TriggerName == "Level2_CameraArrive_3")
                    return true;
                if (TriggerName == "Level2_Halfway")
                {
                    // Uses the passed-in player data rather than scene.LocalPlayerData, and holds
                    // above 5000 cash.
                    return localPlayerData.CurrentCash > 5000;
                }
                if (TriggerName == "GateArrive")
                {
                    return scene.PlayerBase.HasArrived;
                }
                if (TriggerName == "GateArrive2")
                {
                    return true;
                }
                if (TriggerName == "Level2_End")
                {
                    return (scene.PlayerDocked);
                }
            }
            if (localGameData.GameMode == GameMode.Story && localGameData.CurrentLevel == 4)
            {
                if (TriggerName == "Level3_CameraArrive_1" && scene.Spawner.Initialized)
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level3_CameraArrive_2")
                    return true;
                if (TriggerName == "Level3_Spawn1")
                    return true;
                if (TriggerName == "Level3_Spawn2")
                    return true;
                if (TriggerName == "Level3_Spawn3")
                    return true;
                if (TriggerName == "Level3_EndConvo")
                {
                    // Unlike level 1's wave checks, this ignores the spawner state and needs only
                    // an empty enemy list.
                    return scene.EnemyShips.Count == 0;
                }
                if (TriggerName == "Level3_EndSpawn")
                {
                    return true;
                }
                if (TriggerName == "Level3_Dock")
                {
                    return (scene.PlayerDocked);
                }
            }
            if (localGameData.GameMode == GameMode.Story && localGameData.CurrentLevel == 5)
            {
                if (TriggerName == "Level4_CameraArrive_1" && scene.Spawner.Initialized)
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level4_CameraArrive_2")
                    return true;
                // The later camera names in this block skip the spawner check and wait only for
                // the camera.
                if (TriggerName == "Level4_CameraArrive_3")
                {
                    return Scene.camera.HasArrived();
                }
                if (TriggerName == "Level4_CameraArrive_4")
                {
                    return Scene.camera.HasArrived();
                }
                if (TriggerName == "Level4_EnemyDamaged")
                {
                    // Holds when any enemy ship with a weight of exactly 15000 falls below 15% of
                    // its max armor. For example, with MaxArmor 2000 the limit is 300, so armor
                    // 299 fires and 300 does not.
                    foreach (Ship s in scene.EnemyShips)
                    {
                        if (s.Attributes.Weight == 15000f &&
                            s.Armor < s.MaxArmor * .15f)

                            return true;

                    }
                    return false;
                }
                if (TriggerName == "Level4_EnemyDamaged2")
                {
                    return true;
                }
                if (TriggerName == "Level4_End")
                {
                    return (scene.PlayerDocked);
                }
            }
            if (localGameData.GameMode == GameMode.Story && localGameData.CurrentLevel == 6)
            {
                if (TriggerName == "Level5_CameraArrive_1" && scene.Spawner.Initialized)
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level5_CameraArrive_2")
                    return Scene.camera.HasArrived();
                // Requires the allied station to be intact and scene.Time to be above 415.
                if (TriggerName == "Level5_CommanderWarpIn")
                {
                    return scene.AlliedStation.Destroyed == false &&
                        scene.Time > 415.0; 
                }
                if (TriggerName == "Level5_CommanderWarpIn2")
                {
                    return scene.AlliedStation.Destroyed == false &&
                        Scene.camera.HasArrived();
                }
                // Needs the allied station intact, no enemy ships and scene.Time above 330, so
                // clearing the field early does not fire it.
                if (TriggerName == "Level5_EnemiesDestroyed")
                {
                    return scene.AlliedStation.Destroyed == false &&
                    scene.EnemyShips.Count == 0 && scene.Time > 330.0;
                }
                if (TriggerName == "Level5_EnemiesDestroyed2")
                {
                    return true;
                }
                if (TriggerName == "Level5_End")
                {
                    return scene.PlayerDocked;
                }
                if (TriggerName == "Level5_RepairInfo")
                {
                    return true;
                }
            }
            if (localGameData.GameMode == GameMode.Story && localGameData.CurrentLevel == 7)
            {
                if (TriggerName == "Level6_CameraArrive_1" && scene.Spawner.Initialized)
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level6_CameraArrive_2")
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level6_CameraArrive_3")
                    return Scene.camera.HasArrived();
                // The three _2 escape names share one condition: the camera has arrived.
                if (TriggerName == "Level6_Escape1_2" || TriggerName == "Level6_Escape2_2" ||
                    TriggerName == "Level6_Escape3_2")
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level6_Escape1")
                    return true;
                        
                if (TriggerName == "Level6_Escape2")
                    return true;
                if (TriggerName == "Level6_Escape3")
                    return true;
                // Same shape as the level 5 check, but guarded by the player base instead and
                // needing scene.Time above 360.
                if (TriggerName == "Level6_EnemiesDestroyed")
                {
                    return scene.PlayerBase.Destroyed == false &&
                   scene.EnemyShips.Count == 0 && scene.Time > 360.0;
                }
                if (TriggerName == "Level6_End")
                {
                    return scene.PlayerDocked;
                }
            }
            if (localGameData.GameMode == GameMode.Story && localGameData.CurrentLevel == 8)
            {
                if (TriggerName == "Level7_CameraArrive_1" && scene.Spawner.Initialized)
                    return Scene.camera.HasArrived();
                if (TriggerName == "Level7_CameraArrive_2")
                    return true;
                if (TriggerName == "StationDestroyed8")
                {
                    return scene.EnemyStation.IsCreated && scene.EnemyStation.IsDestroyed();
                }
                if (TriggerName == "Level7_CameraArrive_3")
                {
                    return scene.PlayerBase.Destroyed == false &&
                    Scene.camera.HasArrived();
                }
                // These names all hold once scene.ActiveBG reports Destroyed, so they become true
                // together.
                if (TriggerName == "AurinDestroyed1")
                    return scene.ActiveBG.Destroyed;

                if (TriggerName == "AurinDestroyed2")
                    return scene.ActiveBG.Destroyed;
                if (TriggerName == "MegaWarpIn")
                    return scene.ActiveBG.Destroyed;
                if (TriggerName == "MegaWarpIn2" || TriggerName == "MegaWarpIn2_2")
                    return scene.ActiveBG.Destroyed;
                if (TriggerName == "MegaWarpIn3")
                    return scene.ActiveBG.Destroyed;
                if (TriggerName == "MegaWarpIn4")
                    return scene.ActiveBG.Destroyed;
                if (TriggerName == "MegaWarpIn5")
                    return scene.ActiveBG.Destroyed;
                if (TriggerName == "AlienDestroyed1")
                {
                    // Scans the enemy pool and returns false if any active node's ship is named
                    // Unknown. With no active nodes, including an empty pool, it returns true.
                    foreach (Pool<Enemy>.Node e in scene.Enemies.NodeArray)
                    {
                        if (scene.Enemies.IsNodeActive(e)
                            && e.Item.Ship.Attributes.Name == "Unknown")
                            return false;
                    }
                    return true;
                }
                if (TriggerName == "AlienDestroyed2")
                    return true;
            }
            // Reached for non-Story modes, for levels outside 1 to 8, and for names not matched
            // above.
            return false;
        }

        /// <summary>
        /// Invokes every subscribed handler with ExecutionParameters, or does nothing when there
        /// are none. It neither checks conditions nor sets Triggered, so that bookkeeping is up to
        /// the caller. Handlers receive a copy of the struct, so changes they make do not reach
        /// ExecutionParameters.
        /// </summary>
        public void Execute()
        {
            if (actionTriggered != null)
                actionTriggered(ExecutionParameters);
            
        }
    }
}
