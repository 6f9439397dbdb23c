/*
 * Gives the tests a ScreenManager without a graphics device, then checks the player profile.
 * Fakes.Manager builds the manager without its constructor and attaches one shared Game whose
 * content returns only power orbs. It then sets the private fields it needs by name: a measuring
 * font, new player and game data, an audio manager made without its constructor, and a trigger
 * system over that data. The profile tests save to a temporary storage folder and read back, then
 * check score records and rank points for each mode.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using SharedContent;
using Xunit;

namespace FunGame.Tests
{
    // A ScreenManager without its constructor (that loads sounds) or a graphics device: a font
    // that only measures, and content that knows only the power orbs.
    static class Fakes
    {
        /// <summary>
        /// The last backslash-separated part of the asset name is parsed as the orb type, so a name
        /// ending in \Topaz yields a Topaz orb. Level is left at its default here.
        /// </summary>
        class OrbContent : ContentManager
        {
            public OrbContent() : base(new GameServiceContainer()) { }
            public override T Load<T>(string name) => (T)(object)new PowerOrbAttributes { Type = Enum.Parse<PowerOrbTypes>(name.Split('\\').Last()) };
        }

        // Textures are blank stand-ins, as the tests have no graphics device.
        public static Texture2D Blank()
        {
            // GetUninitializedObject gives a Texture2D with no device behind it. Suppressing its
            // finalizer keeps the garbage collector from running cleanup on an object that was
            // never set up.
            var texture = (Texture2D)RuntimeHelpers.GetUninitializedObject(typeof(Texture2D));
            GC.SuppressFinalize(texture);
            return texture;
        }

        // The built content, but for its textures.
        public class BuiltContent : ContentManager
        {
            public BuiltContent() : base(new GameServiceContainer(), Path.Combine(AppContext.BaseDirectory, "Content")) { }
            /// <summary>
            /// Everything loads from the built Content folder except textures, which come back
            /// blank.
            /// </summary>
            public override T Load<T>(string name) => typeof(T) == typeof(Texture2D) ? (T)(object)Blank() : base.Load<T>(name);
        }

        /// <summary>
        /// Static, so every manager from Manager shares this game, its content and its services.
        /// </summary>
        static readonly Game game = new Game { Content = new OrbContent() };

        public static ScreenManager Manager()
        {
            var sm = (ScreenManager)RuntimeHelpers.GetUninitializedObject(typeof(ScreenManager));
            // Never initialised, so never finalised either (its Dispose would unload nothing).
            GC.SuppressFinalize(sm);
            // GameComponent's Game property is set by reflection, because the constructor that
            // would set it is skipped.
            typeof(GameComponent).GetProperty("Game").SetValue(sm, game);
            void Set(string field, object value) => typeof(ScreenManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sm, value);
            var chars = Enumerable.Range(32, 95).Select(c => (char)c).ToList();
            var glyphs = chars.Select(c => new Rectangle(0, 0, 8, 10)).ToList();
            Set("smallFont", new SpriteFont(null, glyphs, glyphs, chars, 10, 0, chars.Select(c => new Vector3(0, 8, 0)).ToList(), '?'));
            Set("localPlayerData", new PlayerData());
            Set("localGameData", new GameData());
            object audio = RuntimeHelpers.GetUninitializedObject(typeof(AudioManager));
            GC.SuppressFinalize(audio);
            Set("audioManager", audio);
            // The trigger system reads the player and game data back through the manager's
            // properties, so it must be created after those fields are set.
            Set("triggerSystem", new TriggerSystem(sm.LocalGameData, sm.LocalPlayerData));
            sm.IsTrialMode = Guide.IsTrialMode;
            return sm;
        }
    }

    public class PlayerDataTests
    {
        [Fact]
        public void ProfileFileKeepsOptionsRecordsAndOrbs()
        {
            // The StorageDevice reads FUNGAME_STORAGE in its field initializer, so the new
            // temporary folder must be set before the device is created.
            Environment.SetEnvironmentVariable("FUNGAME_STORAGE", Directory.CreateTempSubdirectory().FullName);
            StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null));
            ScreenManager sm = Fakes.Manager();
            PlayerData saved = sm.LocalPlayerData;
            // With NumPowerOrbSlots at 1, only the first of the two orbs added ends up installed.
            saved.CurrentShipAttributes = new ShipAttributes { NumPowerOrbSlots = 1 };
            saved.ControllerRumble = false;
            saved.CurrentMusicVolume = 0.2f;
            saved.MoveType = MovementType.SingleAxisRotation;
            // A 95-second survival record reads back as 01:35.0, and the story rank points come to
            // 100.
            saved.IsBestScore(GameMode.Survival, TimeSpan.FromSeconds(95), 0, false);
            saved.AssignRankPoints(GameMode.Story, TimeSpan.Zero, 0, false);
            saved.AddPowerOrbToInventory(PlayerData.LoadPowerOrb(sm.Game.Content, PowerOrbTypes.Topaz, PowerOrbLevels.Glowing), true);
            saved.AddPowerOrbToInventory(PlayerData.LoadPowerOrb(sm.Game.Content, PowerOrbTypes.Ruby, PowerOrbLevels.Basic), true);
            // The read-back expects options, records and orbs, all from this single write.
            saved.WritePowerOrbsToFile(device);

            PlayerData read = new PlayerData();
            // ReadFromFile returns null on success and the exception on failure, as the truncated
            // case below also checks.
            Assert.Null(read.ReadFromFile(device, sm));
            Assert.False(read.ControllerRumble);
            Assert.Equal(0.2f, read.CurrentMusicVolume);
            Assert.Equal(MovementType.SingleAxisRotation, read.MoveType);
            Assert.Equal("01:35.0", read.BestSurvivalTimeString());
            Assert.Equal(100, read.RankPoints);
            Assert.Equal(new[] { "Glowing Topaz", "Basic Ruby" }, read.PowerOrbInventory.Select(o => o.Attributes.Level + " " + o.Attributes.Type));
            Assert.Same(read.PowerOrbInventory[0], Assert.Single(read.InstalledPowerOrbs));

            // A cut-off file reads as corrupt.
            string file = Directory.GetFiles(device.OpenContainer("Abaddon").Path).Single();
            // The container holds exactly one file. Keeping only its first 20 bytes cuts it short,
            // and reading it must then return an EndOfStreamException.
            File.WriteAllBytes(file, File.ReadAllBytes(file)[..20]);
            Assert.IsType<EndOfStreamException>(new PlayerData().ReadFromFile(device, sm));
        }

        [Fact]
        public void OnlyABetterScoreReplacesTheRecord()
        {
            PlayerData p = new PlayerData();
            // Assault records keep the shortest time: 5 minutes sets the record, 6 minutes is
            // refused, and 4 minutes replaces it, so the old-score string then shows the replaced
            // 5 minutes.
            Assert.True(p.IsBestScore(GameMode.Assault, TimeSpan.FromMinutes(5), 0, false));
            Assert.False(p.IsBestScore(GameMode.Assault, TimeSpan.FromMinutes(6), 0, false));
            Assert.True(p.IsBestScore(GameMode.Assault, TimeSpan.FromMinutes(4), 0, false));
            Assert.Equal("04:00.0", p.BestAssaultTimeString());
            Assert.Equal("05:00.0", p.BestOldScoreString(GameMode.Assault, false));
            Assert.Equal(60, p.BestAssault(TimeSpan.FromMinutes(3)));

            // Intercept keeps the highest count instead: 30 sets the record and 20 is refused. The
            // ambush record, never set, still reads N/A.
            Assert.True(p.IsBestScore(GameMode.Intercept, TimeSpan.Zero, 30, true));
            Assert.False(p.IsBestScore(GameMode.Intercept, TimeSpan.Zero, 20, true));
            Assert.Equal("30", p.BestScoreString(GameMode.Intercept, true));
            Assert.Equal("N/A", p.BestAmbushScoreString());
        }

        [Fact]
        public void RankFollowsRankPoints()
        {
            PlayerData p = new PlayerData();
            string first = p.RankToString();
            // Ten survival minutes return 200 points, enough for rank index 1; a second call moves
            // the rank to index 2.
            Assert.Equal(200, p.AssignRankPoints(GameMode.Survival, TimeSpan.FromMinutes(10), 0, true));
            Assert.Equal(1, p.RankIndex());
            Assert.NotEqual(first, p.RankToString());
            p.AssignRankPoints(GameMode.Survival, TimeSpan.FromMinutes(10), 0, true);
            Assert.Equal(2, p.RankIndex());
        }
    }
}
