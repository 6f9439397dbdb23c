// Stands in for Microsoft.Xna.Framework.Net (XNA 3.1; no package serves it): an in-process session.
// Every gamer in it is a local gamer of this process, packets reach the local gamer they are sent to
// in the order sent, and Find answers with the open sessions of this process (none from elsewhere).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum NetworkSessionState { Creating, Lobby, Playing, Ended }

    [Flags]
    public enum SendDataOptions { None, Reliable, ReliableInOrder = 3 }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public Vector2 ReadVector2()
        {
            float x = ReadSingle();
            return new Vector2(x, ReadSingle());
        }
    }

    public class NetworkSessionProperties
    {
        int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }

        public NetworkGamer Gamer { get; private set; }
    }

    public class InviteAcceptedEventArgs : EventArgs { }

    public class NetworkGamer : Gamer
    {
        internal NetworkSession session;
        internal bool ready;

        internal NetworkGamer(NetworkSession session, byte id, string gamertag)
        {
            this.session = session;
            Id = id;
            Gamertag = gamertag;
        }

        public byte Id { get; private set; }
        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        public bool IsHost { get { return session.Host == this; } }
        public bool IsReady { get { return ready; } }

        // There is no voice chat.
        public bool IsTalking { get { return false; } }
        public bool HasVoice { get { return false; } }
        public bool IsMutedByLocalUser { get { return false; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, byte id, SignedInGamer signedInGamer)
            : base(session, id, signedInGamer.Gamertag)
        {
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public new bool IsReady
        {
            get { return ready; }
            set { ready = value; }
        }

        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        /// <summary>Hands the written bytes to the recipient and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            // The options argument is ignored, so every packet reaches its recipient in send
            // order, whereas XNA may drop or reorder packets sent with SendDataOptions.None. A
            // recipient that is not a local gamer of this session gets nothing here, whereas XNA
            // delivers to remote gamers over the network.
            MemoryStream stream = (MemoryStream)data.BaseStream;
            data.Flush();
            LocalNetworkGamer to = recipient as LocalNetworkGamer;
            if (to != null && to.session == session)
                to.inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, stream.ToArray()));
            stream.SetLength(0);
        }

        /// <summary>Puts the oldest packet into the reader; throws when none is waiting.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            MemoryStream stream = (MemoryStream)data.BaseStream;
            stream.SetLength(0);
            stream.Write(packet.Value, 0, packet.Value.Length);
            stream.Position = 0;
            sender = packet.Key;
            return packet.Value.Length;
        }
    }

    public class AvailableNetworkSession
    {
        internal NetworkSession session;
        internal IEnumerable<SignedInGamer> localGamers;

        public string HostGamertag { get { return session.Host.Gamertag; } }
        public int CurrentGamerCount { get { return session.AllGamers.Count; } }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
    }

    public class NetworkSession : IDisposable
    {
        /// <summary>The sessions of this process that are not disposed.</summary>
        static List<NetworkSession> open = new List<NetworkSession>();

        List<NetworkGamer> gamers = new List<NetworkGamer>();
        int maxGamers;
        byte nextId;

        /// <summary>No invite reaches this process, so no handler is kept.</summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted { add { } remove { } }
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        NetworkSession(NetworkSessionType sessionType, int maxGamers, NetworkSessionProperties properties)
        {
            SessionType = sessionType;
            this.maxGamers = maxGamers;
            SessionProperties = properties ?? new NetworkSessionProperties();
            SessionState = NetworkSessionState.Lobby;
            open.Add(this);
        }

        public NetworkSessionType SessionType { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public NetworkSessionProperties SessionProperties { get; private set; }
        public bool AllowJoinInProgress { get; set; }
        public bool AllowHostMigration { get; set; }

        public ReadOnlyCollection<NetworkGamer> AllGamers { get { return gamers.AsReadOnly(); } }
        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers { get { return gamers.OfType<LocalNetworkGamer>().ToList().AsReadOnly(); } }
        public ReadOnlyCollection<NetworkGamer> RemoteGamers { get { return gamers.Where(g => !g.IsLocal).ToList().AsReadOnly(); } }
        public NetworkGamer Host { get { return gamers.FirstOrDefault(); } }
        public bool IsHost { get { return Host != null && Host.IsLocal; } }
        public bool IsEveryoneReady { get { return gamers.All(g => g.IsReady); } }

        public NetworkGamer FindGamerById(byte gamerId)
        {
            return gamers.Find(g => g.Id == gamerId);
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            return Async.Done(() => new NetworkSession(sessionType, maxGamers, sessionProperties).Join(localGamers), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return Async.End<NetworkSession>(result);
        }

        /// <summary>Finds the open sessions of this type that have room and may be joined now.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return Async.Done(() => new AvailableNetworkSessionCollection(open.Where(s => s.SessionType == sessionType
                && s.gamers.Count < s.maxGamers && (s.SessionState == NetworkSessionState.Lobby || s.AllowJoinInProgress))
                .Select(s => new AvailableNetworkSession { session = s, localGamers = localGamers }).ToList()), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return Async.End<AvailableNetworkSessionCollection>(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return Async.Done(() => availableSession.session.Join(availableSession.localGamers), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return Async.End<NetworkSession>(result);
        }

        public static NetworkSession JoinInvited(IEnumerable<SignedInGamer> localGamers)
        {
            throw new InvalidOperationException("No invite is pending.");
        }

        NetworkSession Join(IEnumerable<SignedInGamer> localGamers)
        {
            if (SessionState == NetworkSessionState.Ended)
                throw new ObjectDisposedException("NetworkSession");
            // Local gamers are added without checking maxGamers, so a session can grow past its
            // limit here, whereas XNA refuses to join a full session.
            foreach (SignedInGamer signedInGamer in localGamers)
            {
                LocalNetworkGamer gamer = new LocalNetworkGamer(this, nextId++, signedInGamer);
                gamers.Add(gamer);
                // GamerJoined is raised inside Join, so the creator's handlers, which can only be
                // added after EndCreate, never see the creator's own local gamers. XNA raises
                // these events from Update, including for gamers already in the session.
                if (GamerJoined != null)
                    GamerJoined(this, new GamerJoinedEventArgs(gamer));
            }
            return this;
        }

        public void StartGame()
        {
            SessionState = NetworkSessionState.Playing;
        }

        /// <summary>Back to the lobby, where every gamer has to get ready again.</summary>
        public void EndGame()
        {
            SessionState = NetworkSessionState.Lobby;
            gamers.ForEach(g => g.ready = false);
        }

        /// <summary>Packets are delivered when they are sent, so there is nothing to pump.</summary>
        public void Update() { }

        public void Dispose()
        {
            SessionState = NetworkSessionState.Ended;
            open.Remove(this);
        }
    }
}
