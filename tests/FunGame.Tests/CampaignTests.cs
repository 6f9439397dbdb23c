using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

namespace FunGame.Tests
{
    public class CampaignTests
    {
        static TriggerSystem Level1(List<string> shown)
        {
            var triggers = new TriggerSystem(new GameData { GameMode = GameMode.Story, CurrentLevel = 1 }, null);
            triggers.Initialize();
            triggers.OnAddConversation = () => shown.Add(triggers.CurrentConversationString);
            return triggers;
        }

        static void Fired(TriggerSystem triggers, string name)
        {
            var table = (Dictionary<string, Trigger>)typeof(TriggerSystem).GetField("triggers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(triggers);
            table[name].Triggered = true;
            table[name].SceneTriggerTime = -1;
        }

        [Fact]
        public void NoShipJoinsTheFirstWaveOfLevelOneAfterItsWindow()
        {
            GameRun run = GameRun.Played.Value;
            Assert.True(run.WaveWatched && run.ShipsAtClose > 0);
            Assert.Equal(run.ShipsAtClose, run.MostShipsAfter);
        }

        [Fact]
        public void TheFirstMissionLaunchesTheDockedShipAfterItsOpeningTalk()
        {
            var shown = new List<string>();
            TriggerSystem triggers = Level1(shown);
            var scene = (Scene)RuntimeHelpers.GetUninitializedObject(typeof(Scene));
            scene.LocalGameData = new GameData { GameMode = GameMode.Story, CurrentLevel = 1 };
            scene.PlayerDocked = true;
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

            Assert.True(triggers.AllowMenuEntry(new AbaddonRepairMenu(0, null, null).MenuName));
            Assert.Empty(shown);
        }
    }
}
