/*
 * Checks story triggers, level success and on-screen notices by calling TriggerSystem and
 * NotificationSystem directly. Trigger states are forced through the private triggers table, and
 * shown conversations are logged in call order through the OnAddConversation hook.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Xunit;

namespace FunGame.Tests
{
    public class TriggerTests
    {
        /// <summary>
        /// The hook is attached after Initialize, so only conversations raised by the test's own
        /// calls are logged.
        /// </summary>
        static TriggerSystem Story(int level, List<string> shown)
        {
            var triggers = new TriggerSystem(new GameData { GameMode = GameMode.Story, CurrentLevel = level }, null);
            triggers.Initialize();
            triggers.OnAddConversation = () => shown.Add(triggers.CurrentConversationString);
            return triggers;
        }

        /// <summary>
        /// Marks a trigger as fired at the given scene time; an unknown name makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        static void Fired(TriggerSystem triggers, string name, double sceneTime)
        {
            var table = (Dictionary<string, Trigger>)typeof(TriggerSystem).GetField("triggers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(triggers);
            table[name].Triggered = true;
            table[name].SceneTriggerTime = sceneTime;
        }

        [Fact]
        public void PurchaseStepsWaitForTheFirstDockAndFireOnceUnlessTheyRepeat()
        {
            var shown = new List<string>();
            TriggerSystem triggers = Story(1, shown);
            // Before FirstDock has fired, the Valkyrie purchase trigger does not fire.
            Assert.False(triggers.AttemptTrigger("ValkyriePurchased", null, "Valkyrie", "Ships"));

            Fired(triggers, "FirstDock", 0);
            // FixedGuns is refused twice and the log holds Level0_Valk twice, once per refusal.
            // Ships and the Valkyrie purchase are allowed, yet ValkyriePurchased still reports
            // false.
            Assert.False(triggers.AllowMenuEntry("FixedGuns"));
            Assert.False(triggers.AllowMenuEntry("FixedGuns"));
            Assert.True(triggers.AllowMenuEntry("Ships"));
            Assert.True(triggers.AllowPurchase("Valkyrie", "Ships"));
            Assert.False(triggers.AttemptTrigger("ValkyriePurchased", null, "Valkyrie", "Ships"));
            Assert.Equal(new[] { "Level0_Valk", "Level0_Valk", "Level0_10" }, shown);
        }

        [Fact]
        public void TheLastStoryLevelSucceedsOnceItsEndTriggerFires()
        {
            TriggerSystem triggers = Story(8, new List<string>());
            // The scene is created without running its constructor; only LocalGameData and an
            // empty enemy pool are set, which is enough for the calls in this test.
            var scene = (Scene)RuntimeHelpers.GetUninitializedObject(typeof(Scene));
            scene.LocalGameData = new GameData { GameMode = GameMode.Story, CurrentLevel = 8 };
            scene.Enemies = new Pool<Enemy>(0);

            Assert.False(triggers.AttemptTrigger("AlienDestroyed1", scene, "", ""));
            Assert.False(triggers.IsLevelSuccess(scene));
            // Once MegaWarpIn5 is marked fired, AlienDestroyed1 fires and the level counts as a
            // success.
            Fired(triggers, "MegaWarpIn5", -1);
            Assert.True(triggers.AttemptTrigger("AlienDestroyed1", scene, "", ""));
            Assert.True(triggers.IsLevelSuccess(scene));
        }

        [Fact]
        public void NoticeShowsOnceAndAgesOut()
        {
            // The notice list is static, so it is emptied first.
            NotificationSystem.Clear();
            Assert.True(NotificationSystem.AddNotification("Out of Energy", Vector2.Zero, Color.Orange, false, false, 0));
            Assert.False(NotificationSystem.AddNotification("Out of Energy", Vector2.Zero, Color.Orange, false, false, 0));
            // Three seconds of elapsed time keep the notice and one more second removes it, so
            // across updates it ages out after more than 3 s and by 4 s.
            NotificationSystem.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(3)));
            Assert.Single(NotificationSystem.CurrentNotifications);
            NotificationSystem.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
            Assert.Empty(NotificationSystem.CurrentNotifications);
        }
    }
}
