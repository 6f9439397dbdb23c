/*
 * Holds the story progression rules. Trigger handlers take an AbaddonTriggerArgs and change the
 * scene, HUD, camera or game data. Query methods decide whether menus, purchases, docking,
 * undocking, repairs, HUD elements and spawns are allowed, mostly by checking which named triggers
 * have fired through TriggerExecuted. Several queries also have side effects: they fire triggers
 * through AttemptTrigger or start a conversation. Starting a conversation stores its name and
 * invokes OnAddConversation. AddDockingScreenFlag and LeaveDockingScreen are only ever set to true
 * in this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace FunGame
{
    public partial class TriggerSystem
    {
        /// <summary>
        /// Shared game state: CurrentLevel is read from it, and Abaddon armor and turret repair
        /// levels are written to it.
        /// </summary>
        private GameData gameData;
        private PlayerData playerData;
        public delegate void AddConversation();
        /// <summary>
        /// This must be assigned before either SetConversation overload runs, because both invoke
        /// it without a null check and invoking a null delegate throws.
        /// </summary>
        public AddConversation OnAddConversation;
        public string CurrentConversationString;
        private Dictionary<String, Trigger> triggers = new Dictionary<String, Trigger>();
        /// <summary>
        /// Total game seconds, summed by Update; sceneTime is not advanced anywhere in this class.
        /// </summary>
        private double gameTime = 0;
        private double sceneTime = 0;
        /// <summary>
        /// Set by the AddDockingScreen handler, as LeaveDockingScreen is by EndTutorialWarpOut;
        /// neither is reset in this class.
        /// </summary>
        public bool AddDockingScreenFlag;
        public bool LeaveDockingScreen;

        public TriggerSystem(GameData gameData, PlayerData playerData)
        {
            this.gameData = gameData;
            this.playerData = playerData;
          
        }

        /// <summary>
        /// Most handlers below dereference args.Scene directly, so they need a scene in their args;
        /// SendCommunicationOff and the fixed camera handlers are the exceptions.
        /// </summary>
        public void SetShipUndock(AbaddonTriggerArgs args)
        {
            args.Scene.PlayerDocked = false;
        }

        public void SetStoryModeTime(AbaddonTriggerArgs args)
        {
            args.Scene.MainHud.SetStoryModeTime(args.Time);
        }

        public void EndTutorialWarpOut(AbaddonTriggerArgs args)
        {
            LeaveDockingScreen = true;
        }

        public void AbaddonWarpOut(AbaddonTriggerArgs args)
        {
	        // Armor is stored in game data before warp-out begins, so the saved value is the armor
	        // at the moment of departure.
	        gameData.AbaddonArmor = args.Scene.PlayerBase.Ship.Armor;
	        args.Scene.PlayerBase.BeginWarpOut();
        }

        public void ExplodeAurin(AbaddonTriggerArgs args)
        {
            args.Scene.ActiveBG.SetEndGame(args.Scene);
        }

        public void SendCommunicationOn(AbaddonTriggerArgs args)
        {
            args.Scene.MainHud.SendCommunicationsOn(args.Texture, (float)args.Time);
        }

        public void AddDockingScreen(AbaddonTriggerArgs args)
        {
            AddDockingScreenFlag = true;
        }

        public void SendCommunicationOff(AbaddonTriggerArgs args)
        {
            // Unlike the other scene handlers, this one tolerates a missing scene or HUD, in which
            // case it does nothing.
            if (args.Scene != null && args.Scene.MainHud != null)
            {
                args.Scene.MainHud.SendCommunicationsOff();
            }
        }

        public void SetPlayerMoney(AbaddonTriggerArgs args)
        {
            // Here args.Time2 carries the cash amount; StartSpawning reuses the same field as its
            // spawner argument.
            args.Scene.LocalPlayerData.CurrentCash = args.Time2;
        }

        public void SpawnFormation(AbaddonTriggerArgs args)
        {
            // ConversationName is reused here as the formation argument passed to the spawner.
            args.Scene.Spawner.SpawnSpecificFormation(args.ConversationName, args.Vector2);
        }

        public void SetConversation(AbaddonTriggerArgs args)
        {
            CurrentConversationString = args.ConversationName;
            // The name is stored before invoking, so the listener can read
            // CurrentConversationString during the callback.
            OnAddConversation.Invoke();
        }

        /// <summary>
        /// AllowMenuEntry, AllowUndock and AllowPurchase use this overload to start tutorial
        /// conversations without building args.
        /// </summary>
        public void SetConversation(String converstationString)
        {
            CurrentConversationString = converstationString;
            OnAddConversation.Invoke();
        }

        public void StartSpawning(AbaddonTriggerArgs args)
        {
            args.Scene.Spawner.StartSpawning(args.Time2);
        }

        public void StationLevel2Camera(AbaddonTriggerArgs args)
        {
            Vector2 res = new Vector2(25000, 15000);
            // The fixed camera handlers use the static Scene.camera rather than args.Scene, so
            // args is not read and may be null for them. Each one passes its coordinates through
            // the same Extensions.Rotate constant before SetView.
            Scene.camera.SetView(Extensions.Rotate(res, .5235988f), .04f, 2, 400);
        }

        public void EndLevel2Camera(AbaddonTriggerArgs args)
        {
            Vector2 res = new Vector2(2000, 0);
            Scene.camera.SetView(Extensions.Rotate(res, .5235988f), .04f, 4, 400);
        }

        public void EndLevel8Camera(AbaddonTriggerArgs args)
        {
            Vector2 res = new Vector2(-25000, 9500);
            Scene.camera.SetView(Extensions.Rotate(res, .5235988f), .022f, 15, 400);
        }

        public void Level5Camera(AbaddonTriggerArgs args)
        {
            Vector2 res = new Vector2(-50000, -25000);
            Scene.camera.SetView(Extensions.Rotate(res, .5235988f), .06f, .2, 600);
        }

        public void AbaddonBeginFire(AbaddonTriggerArgs args)
        {
            args.Scene.PlayerBase.HoldFire = false;
        }

        public void ResetPlayerShip(AbaddonTriggerArgs args)
        {
            // The player is moved onto the base ship's position, and its velocity is zeroed so it
            // does not carry motion from before the reset.
            args.Scene.Player.Ship.K.position = args.Scene.PlayerBase.Ship.K.position;
            args.Scene.Player.Ship.K.velocity = Vector2.Zero;
        }

        public void ClearEnemyList(AbaddonTriggerArgs args)
        {
            args.Scene.EnemyShips.Clear();
        }

        public void ClearFriendlyList(AbaddonTriggerArgs args)
        {
            args.Scene.FriendlyShips.Clear();
        }

        public void AbaddonFriendlyList(AbaddonTriggerArgs args)
        {
            args.Scene.FriendlyShips.Add(args.Scene.PlayerBase.Ship);
        }

        public void Level6Camera(AbaddonTriggerArgs args)
        {
            Vector2 res = new Vector2(0, 0);
            Scene.camera.SetView(Extensions.Rotate(res, .5235988f), .06f, 3, 600);
        }

        public void Level7Camera(AbaddonTriggerArgs args)
        {
            Vector2 res = new Vector2(0, 60000);
            Scene.camera.SetView(Extensions.Rotate(res, .5235988f), .06f, 1, 600);
        }

        public void Level7CameraEscape(AbaddonTriggerArgs args)
        {
            Vector2 res = new Vector2(0, 0);
            Scene.camera.SetView(Extensions.Rotate(res, .5235988f), .12f, 1, 800);
        }

        public void Level6Camera2(AbaddonTriggerArgs args)
        {
            Vector2 res = new Vector2(-15000, -10000);
            Scene.camera.SetView(Extensions.Rotate(res, .5235988f), .06f, 3, 600);
        }

        public void AbaddonCamera(AbaddonTriggerArgs args)
        {
            Vector2 originalPosition = new Vector2(-15000, -10000);
            Vector2 res = args.Scene.PlayerBase.Ship.K.position;
            // Unlike the fixed camera handlers, this one targets the base ship's current position
            // and applies no rotation.
            Scene.camera.SetView(res, .12f, 3.5f, 150);
        }

        public void ResetAbaddonHealth(AbaddonTriggerArgs args)
        {
            args.Scene.PlayerBase.Ship.Armor = args.Scene.PlayerBase.Ship.MaxArmor;
        }

        public void DamageAllAbaddonTurrets(AbaddonTriggerArgs args)
        {
            // The loop bound comes from gameData.AbaddonTurretInfo, so the ship's Turrets and
            // TurretOffsets must have at least that many entries. Each turret gets RepairLevel 0
            // and is rebuilt from file string index 0, whatever it used before.
            for (int i = 0; i < gameData.AbaddonTurretInfo.Length; i++)
            {
                gameData.AbaddonTurretInfo[i].RepairLevel = 0;
                args.Scene.PlayerBase.Ship.Turrets[i].Initialize(args.Scene.PlayerBase.Ship, args.Scene, i);
                args.Scene.PlayerBase.Ship.Turrets[i].LoadContent(GameData.AbaddonTurretFileStrings[0]);
                args.Scene.PlayerBase.Ship.Turrets[i].Attributes.PositionalOffset = args.Scene.PlayerBase.Ship.Attributes.TurretOffsets[i];
            }
        }
        public void Update(GameTime gameTime)
        {
	        this.gameTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        public bool AllowMenuEntry(String menuName)
        {
            // Both attempts run on every call, before any check, so simply asking about a menu can
            // fire these triggers.
            AttemptTrigger("ValkyriePurchase2", null, "", menuName);
            AttemptTrigger("AbaddonPurchase2", null, "", menuName);
            // On levels 1 to 3, any menu whose name contains Ability is refused; string.Contains
            // is case-sensitive, so a name containing ability in lower case would pass.
            if (gameData.CurrentLevel == 1 || gameData.CurrentLevel == 2 || gameData.CurrentLevel == 3)
            {
                if (menuName.Contains("Ability"))
                {
                    return false;
                }
            }
            // Stages are checked from the latest purchase back: beam, then Valkyrie, then first
            // dock. Only the furthest stage reached decides the answer.
            if (TriggerExecuted("BeamPurchased"))
            {
                if (TriggerExecuted("AbaddonPurchased")) 
                {
                    return true;
                }
                else
                {
                    return AttemptTrigger("AbaddonPurchase", null, "", menuName);
                }
                
            }
            else if (TriggerExecuted("ValkyriePurchased"))
            {
                if (!TriggerExecuted("BeamPurchased"))
                {
                    // With a Valkyrie but no beam, only FixedGuns menus open; any other menu
                    // starts the Level0_Beam conversation and is refused.
                    if (menuName.Contains("FixedGuns"))
                    {
                        return true; 
                    }
                    SetConversation("Level0_Beam");
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (TriggerExecuted("FirstDock"))
            {
                if (TriggerExecuted("ValkyriePurchased"))
                {
                    return true;
                }
                else
                {
                    // After the first dock and before a Valkyrie, entry depends on whether
                    // ValkyriePurchase fires for this menu name.
                    return AttemptTrigger("ValkyriePurchase", null, "", menuName);
                }
            }
            // Before the first dock, only the early-level Ability rule restricts menus.
            return true;
        }

        public bool AllowUndock()
        {
            // After the first dock, undocking is refused until Valkyrie, beam and Abaddon have all
            // been bought, and the first one missing picks the conversation. For example, with a
            // Valkyrie but no beam, Level0_Beam starts and false is returned.
            if (TriggerExecuted("FirstDock"))
            {
                if (TriggerExecuted("ValkyriePurchased"))
                {
                    if (TriggerExecuted("BeamPurchased"))
                    {
                        if (TriggerExecuted("AbaddonPurchased"))
                        {
                            return true;
                        }
                        else
                        {
                            SetConversation("Level0_Abaddon");
                            return false;
                        }
                    }
                    else
                    {
                        SetConversation("Level0_Beam");
                        return false;
                    }
                }
                else
                {
                    SetConversation("Level0_Valk");
                    return false;
                }
            }
            return true;
        }

        public bool AllowPurchase(String itemString, String menuString)
        {
            // After the first dock, the earliest unfired purchase stage is attempted with this
            // item and menu. If the attempt fails, that stage's conversation starts. A success
            // returns true, so one call can advance only one stage.
            if (TriggerExecuted("FirstDock"))
            {
                if (!TriggerExecuted("ValkyriePurchased"))
                {
                    if (AttemptTrigger("ValkyriePurchased", null, itemString, menuString))
                    {
                        return true;
                    }
                    else
                    {
                        SetConversation("Level0_Valk");
                        return false;
                    }
                }
                else if (!TriggerExecuted("BeamPurchased"))
                {
                    if (AttemptTrigger("BeamPurchased", null, itemString, menuString))
                    {
                        return true;
                    }
                    else
                    {
                        SetConversation("Level0_Beam");
                        return false;
                    }
                }
                else if (!TriggerExecuted("AbaddonPurchased"))
                {
                    if (AttemptTrigger("AbaddonPurchased", null, itemString, menuString))
                    {
                        return true;
                    }
                    else
                    {
                        SetConversation("Level0_Abaddon");
                        return false;
                    }
                }
                else if (TriggerExecuted("AbaddonPurchased"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            // Before the first dock, purchases are not gated.
            return true;
        }

        public bool AllowDock(Scene scene)
        {
            // Once the level 0 camera arrival has fired, docking waits for EnemiesDestroyed2;
            // before that arrival, docking is allowed.
            if (TriggerExecuted("Level0_CameraArrive_1"))
            {
                if (!TriggerExecuted("EnemiesDestroyed2"))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsLevelSuccess(Scene scene)
        {
            // Success is reported only on level 8; every other level returns false here.
            if (scene.LocalGameData.CurrentLevel == 8 && TriggerExecuted("AlienDestroyed1"))
            {
                return true;
            }
            return false;
        }

        public bool BlinkTickMarks(Scene scene)
        {
            // Tick marks blink only on level 1, in the window after Level0_TickMarks1 fires and
            // before Level0_TickMarks2 fires.
            if (scene.LocalGameData.CurrentLevel == 1 && TriggerExecuted("Level0_TickMarks1") && !TriggerExecuted("Level0_TickMarks2"))
            {
                return true;
            }
            return false;
        }

        public bool IsLevelFail(Scene scene)
        {
            // As elsewhere in this class, the trigger prefix is one below CurrentLevel: level 7
            // checks a Level6_ trigger.
            if (scene.LocalGameData.CurrentLevel == 7 && TriggerExecuted("Level6_Escape3_2"))
            {
                return true;
            }
            return false; 
        }

        public bool AllowDockingScreen(Scene scene)
        {
            // The first level, checked from Level1 upward, whose camera-arrival trigger has fired
            // decides the answer; later levels are not consulted. For example, if
            // Level1_CameraArrive_1 fired, only StationDestroyed matters. Each level allows the
            // docking screen until its end trigger fires.
            if (TriggerExecuted("Level1_CameraArrive_1"))
            {
                return !TriggerExecuted("StationDestroyed");
            }
            if (TriggerExecuted("Level2_CameraArrive_1"))
            {
                return !TriggerExecuted("GateArrive2");
            }
            if (TriggerExecuted("Level3_CameraArrive_1"))
            {
                return !TriggerExecuted("Level3_EndConvo");
            }
            if (TriggerExecuted("Level4_CameraArrive_1"))
            {
                return !TriggerExecuted("Level4_EnemyDamaged2");
            }
            if (TriggerExecuted("Level5_CameraArrive_1"))
            {
                return !TriggerExecuted("Level5_EnemiesDestroyed");
            }
            if (TriggerExecuted("Level6_CameraArrive_1"))
            {
                // Level 6 applies the same rule as nested ifs; when its end trigger has not fired,
                // control falls through to true.
                if (TriggerExecuted("Level6_EnemiesDestroyed"))
                {
                    return false;
                }
            }
            return true;
        }

        public bool AllowAbaddonRepair(Scene scene)
        {
            if (TriggerExecuted("Level0_CameraArrive_1") )
            {
                // The repair trigger is attempted first and then checked, so repair is allowed
                // once AbaddonRepair has fired on this call or any earlier one.
                AttemptTrigger("AbaddonRepair", scene, "", "");
                if (!TriggerExecuted("AbaddonRepair"))
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        public bool AllowTurretRepair(Scene scene)
        {
            // Turret repair is refused from the level 0 camera arrival onward and allowed before
            // it.
            if (TriggerExecuted("Level0_CameraArrive_1"))
            {
                return false;
            }
            return true;
        }

        public bool DrawAbaddonHud(Scene scene)
        {
            // Outside story mode the HUD is always drawn; on level 8 it is hidden after
            // Level7_CameraArrive_3 fires and until MegaWarpIn4 fires.
            if (scene.LocalGameData.GameMode != GameMode.Story)
            {
                return true; 
            }
            if (scene.LocalGameData.CurrentLevel == 8)
            {
                if (TriggerExecuted("Level7_CameraArrive_3"))
                {
                    if (!TriggerExecuted("MegaWarpIn4"))
                    {
                        return false;
                    }
                }               
            }
            return true;
        }

        public bool ReturnFighters(Scene scene)
        {
            // This uses the opposite default to DrawAbaddonHud: false outside story mode. On level
            // 8 it waits for Level7_CameraArrive_3, and other story levels return true.
            if (scene.LocalGameData.GameMode != GameMode.Story)
            {
                return false;
            }
            if (scene.LocalGameData.CurrentLevel == 8)
            {
                if (!TriggerExecuted("Level7_CameraArrive_3"))
                {
                    return false;
                }
            }
            return true;
        }

        public bool ShowDockButton()
        {
            // The dock button shows once EnemiesDestroyed3 has fired and disappears after the
            // first dock.
            if (!TriggerExecuted("FirstDock") && TriggerExecuted("EnemiesDestroyed3"))
            {
                return true;
            }
            return false;
        }

        public bool ShowTurretButton()
        {
            return false;
        }

        public bool ShowRepairButton()
        {
            // The repair button shows after EnemiesDestroyedDelay and until AbaddonRepair fires,
            // which AllowAbaddonRepair attempts.
            if (TriggerExecuted("EnemiesDestroyedDelay") && !TriggerExecuted("AbaddonRepair"))
            {
                return true;
            }
            return false;
        }

        public bool DamagedTurrets(Scene scene)
        {
            // True only for story mode on level 2.
            return scene.LocalGameData.GameMode == GameMode.Story && scene.LocalGameData.CurrentLevel == 2;
        }

        public bool GetPowerOrb(Scene scene)
        {
            // The attempt's result is ignored; the orb pickup is always allowed.
            AttemptTrigger("PowerOrb", scene, "", "");
            return true;
        }

        public bool AllowRandomSpawns(Scene scene)
        {
            // Each story level has its own cutoff. Levels 2 and 3 stop at a trigger, levels 4, 6
            // and 7 stop at a scene time, and level 8 stops at StationDestroyed8. For example, on
            // level 4 random spawns run while scene.Time is under 360 and stop at 360. Other
            // levels and modes always allow spawns.
            if (scene.LocalGameData.CurrentLevel == 2 && scene.LocalGameData.GameMode == GameMode.Story)
            {
                return !TriggerExecuted("StationArrive");
            }
            if (scene.LocalGameData.CurrentLevel == 3 && scene.LocalGameData.GameMode == GameMode.Story)
            {
                return !TriggerExecuted("GateArrive2");
            }
            if (scene.LocalGameData.CurrentLevel == 4 && scene.LocalGameData.GameMode == GameMode.Story)
            {
                return scene.Time < 360;
            }
            if (scene.LocalGameData.CurrentLevel == 6 && scene.LocalGameData.GameMode == GameMode.Story)
            {
                return scene.Time < 300;
            }
            if (scene.LocalGameData.CurrentLevel == 7 && scene.LocalGameData.GameMode == GameMode.Story)
            {
                return scene.Time < 360;
            }
            if (scene.LocalGameData.CurrentLevel == 8 && scene.LocalGameData.GameMode == GameMode.Story)
            {
                if (TriggerExecuted("StationDestroyed8"))
                {
                    return false;
                }
            }
            return true;
        }

        public bool TriggerAbility(AbilityType abilityType, Scene scene)
        {
            // This always returns true. The level 1 camera arrival gates only the side effects:
            // Recall attempts the Recall trigger, and Invulnerability attempts Invuln once
            // StationDamaged has fired.
            if (TriggerExecuted("Level1_CameraArrive_1"))
            {
                if (abilityType == AbilityType.Recall)
                {
                    AttemptTrigger("Recall", scene, "", "");
                }
                if (TriggerExecuted("StationDamaged") && abilityType == AbilityType.Invulnerability)
                {
                    AttemptTrigger("Invuln", scene, "", "");
                }
                return true;
            }
            return true;
        }
    }
}
