/*
 * Runs level-1 story triggers and the level-3 shop in isolation. Level1 builds a trigger system
 * that records each conversation it opens, and Fired marks chosen triggers as fired so a test can
 * start partway through the story. Each test then asks one trigger or menu question and checks the
 * answer and the conversations shown. One test reads a shared game run instead, and another loads
 * built content from the output folder's Content directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    public class CampaignTests
    {
        /// <summary>
        /// The system is built without player data (null), and the conversation hook is set after
        /// Initialize, so only conversations opened after Initialize reach the list.
        /// </summary>
        static TriggerSystem Level1(List<string> shown)
        {
            var triggers = new TriggerSystem(new GameData { GameMode = GameMode.Story, CurrentLevel = 1 }, null);
            triggers.Initialize();
            triggers.OnAddConversation = () => shown.Add(triggers.CurrentConversationString);
            return triggers;
        }

        static void Fired(TriggerSystem triggers, string name)
        {
            // The trigger table is private, so it is read by reflection under the field name
            // "triggers". If that field is renamed, GetField returns null and GetValue throws; an
            // unknown trigger name throws KeyNotFoundException.
            var table = (Dictionary<string, Trigger>)typeof(TriggerSystem).GetField("triggers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(triggers);
            table[name].Triggered = true;
            table[name].SceneTriggerTime = -1;
        }

        [Fact]
        public void NoShipJoinsTheFirstWaveOfLevelOneAfterItsWindow()
        {
            GameRun run = GameRun.Played.Value;
            // Requiring ShipsAtClose above zero keeps the equality below from passing on a run
            // that saw no ships at all.
            Assert.True(run.WaveWatched && run.ShipsAtClose > 0);
            Assert.Equal(run.ShipsAtClose, run.MostShipsAfter);
        }

        [Fact]
        public void ALevelThatDoesNotSellTheEquippedGunEquipsOneItSells()
        {
            // The level-1 story has the pilot buy a beam gun; level 3 sells lasers only, and its shop
            // looks the equipped gun up in its list.
            var content = new ContentManager(new GameServiceContainer(), Path.Combine(AppContext.BaseDirectory, "Content"));
            var pilot = new PlayerData
            {
                CurrentShipAttributes = content.Load<ShipAttributes>("PlayerBomber1"),
                ForwardGunAttributes = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun1"),
                TurretAttributes = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret1"),
            };
            pilot.LoadStoryModeAttributes(content, 3);
            Assert.Equal("Valkyrie Bomber 1", pilot.CurrentShipAttributes.Name);
            Assert.Equal("Laser Gun 1", pilot.ForwardGunAttributes.Name);
        }

        [Fact]
        public void TheFirstMissionLaunchesTheDockedShipAfterItsOpeningTalk()
        {
            var shown = new List<string>();
            TriggerSystem triggers = Level1(shown);
            // GetUninitializedObject skips Scene's constructor, so the trigger can only rely on
            // the game data and docked flag set next.
            var scene = (Scene)RuntimeHelpers.GetUninitializedObject(typeof(Scene));
            scene.LocalGameData = new GameData { GameMode = GameMode.Story, CurrentLevel = 1 };
            scene.PlayerDocked = true;
            // With the first camera trigger already fired, the second must fire, undock the player
            // and open exactly one conversation.
            Fired(triggers, "Level0_CameraArrive_1");

            Assert.True(triggers.AttemptTrigger("Level0_CameraArrive_2", scene, "", ""));
            Assert.False(scene.PlayerDocked);
            Assert.Equal(new[] { "Level0_1_1" }, shown);
        }

        [Fact]
        public void TheAbaddonTabOpensTheTurretStepOnceTheBeamIsBought()
        {
            var shown = new List<string>();
            TriggerSystem triggers = Level1(shown);
            Fired(triggers, "FirstDock");
            Fired(triggers, "ValkyriePurchased");
            Fired(triggers, "BeamPurchased");

            // Only the menu's name is read, so the menu is built with null arguments. Once the
            // three earlier steps are fired, the entry must be allowed without any conversation
            // being shown.
            Assert.True(triggers.AllowMenuEntry(new AbaddonRepairMenu(0, null, null).MenuName));
            Assert.Empty(shown);
        }
    }
}
