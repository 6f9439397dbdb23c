/*
 * Sends real packets through a system-link session with two local gamers on player one: the second
 * gamer plays the other machine, and the first gamer's scene receives. ReceivingScene builds a
 * Scene without its constructor and sets only what receiving needs. Each test writes a packet,
 * sends it from gamer 1 to gamer 0, runs ReceivePackets and checks the result. xUnit makes a new
 * class instance per test, so each test gets its own session, which is disposed afterwards.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace FunGame.Tests
{
    public class NetworkPacketTests : System.IDisposable
    {
        /// <summary>
        /// Created synchronously by ending the begin call at once, with room for 4 gamers and 0
        /// private slots.
        /// </summary>
        NetworkSession session = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.SystemLink,
            new[] { Gamer.SignedInGamers[PlayerIndex.One], Gamer.SignedInGamers[PlayerIndex.One] }, 4, 0, null, null, null));

        /// <summary>The scene of LocalGamers[0]; LocalGamers[1] plays the other machine.</summary>
        Scene ReceivingScene()
        {
            Scene scene = (Scene)RuntimeHelpers.GetUninitializedObject(typeof(Scene));
            // Receiving reads packets and can answer them, so both private packet fields are set
            // by name before ReceivePackets.
            typeof(Scene).GetField("packetReader", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene, new PacketReader());
            typeof(Scene).GetField("packetWriter", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene, new PacketWriter());
            scene.NetworkSession = session;
            scene.NetworkShips = new NetworkShips(256);
            scene.LocalGameData = new GameData();
            scene.GameTime = new GameTime();
            return scene;
        }

        public void Dispose()
        {
            session.Dispose();
        }

        [Fact]
        public void PlayerShipPacketReachesTheSendersShip()
        {
            Scene scene = ReceivingScene();
            Ship copy = new Ship();
            // The copy is registered under gamer 1's id, the sender of the packet.
            scene.NetworkShips.AddPlayerShip(copy, session.LocalGamers[1].Id);
            Ship ship = new Ship { Energy = 42, Cloaked = true };
            ship.Turrets[0].K.orientation = 1.5f;
            PacketWriter writer = new PacketWriter();
            ship.WritePlayerPacket(writer, new GameTime());
            session.LocalGamers[1].SendData(writer, SendDataOptions.None, session.LocalGamers[0]);

            // Energy, cloak and turret orientation all arriving intact shows the reader takes
            // fields in the order WritePlayerPacket writes them.
            scene.ReceivePackets();
            Assert.Equal(42, copy.Energy);
            Assert.True(copy.Cloaked);
            Assert.Equal(1.5f, copy.Turrets[0].K.orientation);
        }

        [Fact]
        public void ScoreRequestIsAnsweredWithTheScores()
        {
            Scene scene = ReceivingScene();
            // Gamer 0 is credited with a kill worth 250, which the answer must carry back.
            scene.LocalGameData.MultiplayerScores.AddKill(250, session.LocalGamers[0].Id);
            PacketWriter writer = new PacketWriter();
            writer.Write((byte)PacketType.ScoreRequestPacket);
            session.LocalGamers[1].SendData(writer, SendDataOptions.Reliable, session.LocalGamers[0]);

            scene.ReceivePackets();
            // The answer goes back to gamer 1, so it is read from gamer 1's queue: first the
            // packet type byte, then the scores.
            PacketReader reader = new PacketReader();
            NetworkGamer sender;
            session.LocalGamers[1].ReceiveData(reader, out sender);
            Assert.Equal(PacketType.CurrentScorePacket, (PacketType)reader.ReadByte());
            MultiplayerScores scores = new MultiplayerScores();
            scores.ReadCurrentScorePacket(reader);
            Assert.Equal(250, scores.GetPlayerScore(session.LocalGamers[0].Id).TotalValueOfKills);
        }
    }
}
