// Stands in for Microsoft.Xna.Framework.GamerServices (XNA 3.1; no package serves it): one local
// profile, not on LIVE and without purchase rights, signed in on PlayerIndex.One (gamertag from
// FUNGAME_GAMERTAG), and a Guide whose trial mode answers true, whose marketplace buys nothing,
// whose message boxes answer their default button and whose storage selector answers the folder
// device of Storage.cs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public enum MessageBoxIcon { Warning }

    public enum GamerPresenceMode { None, SinglePlayer }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class GamerProfile
    {
        public Texture2D GamerPicture { get; private set; }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }

        public string Gamertag { get; protected set; }

        /// <summary>No profile is stored on this machine, so there is no picture to read.</summary>
        public GamerProfile GetProfile()
        {
            throw new InvalidOperationException("No gamer profile is stored for " + Gamertag);
        }
    }

    public class SignedInGamer : Gamer
    {
        GamerPresence presence = new GamerPresence();
        GamerPrivileges privileges = new GamerPrivileges();

        internal SignedInGamer(PlayerIndex playerIndex, string gamertag)
        {
            PlayerIndex = playerIndex;
            Gamertag = gamertag;
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPresence Presence { get { return presence; } }
        public GamerPrivileges Privileges { get { return privileges; } }
        public bool IsSignedInToLive { get { return false; } }
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer one = new SignedInGamer(PlayerIndex.One,
            Environment.GetEnvironmentVariable("FUNGAME_GAMERTAG") ?? "Player");

        public SignedInGamer this[PlayerIndex index]
        {
            get { return index == PlayerIndex.One ? one : null; }
        }
    }

    public static class Guide
    {
        /// <summary>The game is unpaid: only a test's own call may set this false.</summary>
        public static bool IsTrialMode { get; set; } = true;

        public static bool IsVisible { get { return false; } }

        /// <summary>There is no marketplace: nothing is bought.</summary>
        public static void ShowMarketplace(PlayerIndex player) { }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return Async.Done<int?>(() => focusButton, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return Async.End<int?>(result);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Async.Done(() => new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return Async.End<StorageDevice>(result);
        }
    }

    /// <summary>An operation that has finished when it is begun; End rethrows what it threw.</summary>
    static class Async
    {
        internal static IAsyncResult Done<T>(Func<T> work, AsyncCallback callback, object state)
        {
            Task<T> task = new Task<T>(s => work(), state);
            task.RunSynchronously();
            if (callback != null)
                callback(task);
            return task;
        }

        internal static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }
    }
}
