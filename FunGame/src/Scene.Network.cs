/*
 * Sends match events to every remote gamer and applies the ones received from them. Each Write
 * method puts a packet-type byte and its fields into the shared packetWriter through
 * SendToRemoteGamers. ReadPacket reads the same fields back in the same order, so a change to one
 * side needs the matching change on the other. ReceivePackets drains the local gamer's queue into
 * packetReader and dispatches each packet by its first byte. Formation and escort packets carry
 * the network ids of the spawned enemies. ReadEnemyIds binds those ids to the receiver's new
 * squadron members, so later sync and death packets find them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// The packets the Scene sends during a match, and the loop that hands each received packet to
    /// the reader of the entity it belongs to.
    /// </summary>
    public partial class Scene
    {
        /// <summary>
        /// SendData empties the writer, so the packet is written again for each remote gamer.
        /// </summary>
        void SendToRemoteGamers(Action write)
        {
            // With no remote gamers the delegate never runs and nothing is written or sent.
            foreach (NetworkGamer remoteGamer in NetworkSession.RemoteGamers)
            {
                // The delegate writes the packet-type byte first; ReceivePackets reads that byte
                // to pick the case in ReadPacket.
                write();
                // Reliable delivery guarantees arrival but not order relative to other packets.
                NetworkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable, remoteGamer);
            }
        }

        /// <summary>
        /// Fields are written in the order the DamagePacket case reads them: type, damage type,
        /// damage as a float, victim id, victim type, attacker type, EMP flag.
        /// </summary>
        public void WriteDamagePacket(DamageType damageType, float damage, int victimNetworkId, int attackerId, NetworkEntityType victimNetType, NetworkEntityType attackerNetType, bool hasEmpEffect, bool flag)
        {
            SendToRemoteGamers(delegate
            {
                packetWriter.Write((byte)PacketType.DamagePacket);
                packetWriter.Write((byte)damageType);
                packetWriter.Write(damage);
                // Ids go out as a single byte and are read back with ReadByte, so they arrive
                // unchanged only in the range 0 to 255.
                packetWriter.Write((byte)victimNetworkId);
                packetWriter.Write((byte)victimNetType);
                packetWriter.Write((byte)attackerNetType);
                packetWriter.Write(hasEmpEffect);
            });
        }

        /// <summary>
        /// The receiver takes the ship from the sender's id, so only the killed flag and the
        /// killer's id are sent.
        /// </summary>
        public void WritePlayerDespawnPacket(Ship ship, bool killed, int killerNetworkId)
        {
            SendToRemoteGamers(delegate
            {
                packetWriter.Write((byte)PacketType.PlayerDespawnPacket);
                packetWriter.Write(killed);
                // The receiver credits a Deathmatch kill to this id when the killed flag is true.
                packetWriter.Write((byte)killerNetworkId);
            });
        }

        /// <summary>
        /// The receiver explodes the NPC with this id and, when the killer type is a player,
        /// credits the ship's value as a kill to the sender.
        /// </summary>
        public void WriteEnemyDeathPacket(Ship ship, int killerNetworkId, NetworkEntityType killerNetType)
        {
            SendToRemoteGamers(delegate
            {
                packetWriter.Write((byte)PacketType.EnemyDeathPacket);
                packetWriter.Write((byte)ship.NetworkID);
                packetWriter.Write((byte)killerNetType);
            });
        }

        /// <summary>
        /// The squadron's network ids follow, so the receivers bind their copies to the same ids.
        /// </summary>
        public void WriteFormationPacket(string formationString, Vector2 position, bool isSupply, Formation formation)
        {
            SendToRemoteGamers(delegate
            {
                packetWriter.Write((byte)PacketType.FormationPacket);
                // The receiver loads this string as a FormationData asset, so it must name content
                // that exists on every machine.
                packetWriter.Write(formationString);
                packetWriter.Write(position);
                packetWriter.Write(isSupply);
                // Written last because ReadPacket calls ReadEnemyIds only after it has spawned the
                // squadron from the fields before it.
                WriteEnemyIds(formation.Squadron);
            });
        }

        /// <summary>
        /// Adds escorts to an existing carrier formation; the carrier's id tells the receiver which
        /// formation to extend.
        /// </summary>
        public void WriteEscortFormationPacket(string formationString, Vector2 position, bool isSupply, Formation carrierFormation, Ship carrier)
        {
            SendToRemoteGamers(delegate
            {
                packetWriter.Write((byte)PacketType.EscortPacket);
                packetWriter.Write(formationString);
                packetWriter.Write(position);
                packetWriter.Write(isSupply);
                packetWriter.Write((byte)carrier.NetworkID);
                // Only the escorts just added are sent. The receiver binds the last members of the
                // carrier's squadron, so the new escorts must sit at the end of that list on both
                // machines.
                WriteEnemyIds(carrierFormation.Squadron.FindAll(e => e.NewEscort));
            });
        }

        void WriteEnemyIds(List<Enemy> enemies)
        {
            // A one-byte count followed by that many one-byte ids.
            packetWriter.Write((byte)enemies.Count);
            foreach (Enemy enemy in enemies)
                packetWriter.Write((byte)enemy.Ship.NetworkID);
        }

        /// <summary>
        /// Binds the last squadron members, the ones just spawned, to the ids the host sent.
        /// </summary>
        void ReadEnemyIds(List<Enemy> squadron)
        {
            // Example: a squadron of 5 and a count of 3 binds squadron[2], [3] and [4] to the
            // three ids in order.
            int count = packetReader.ReadByte();
            for (int i = squadron.Count - count; i < squadron.Count; i++)
            {
                int id = packetReader.ReadByte();
                // The id is still read before skipping, so the reader stays aligned when the
                // squadron holds fewer members than the count. With 2 members and a count of 3,
                // the first id is consumed and dropped.
                if (i < 0) continue;
                // Each ship is registered both as an NPC ship and as an enemy under the same id,
                // so damage, death and sync packets can find it.
                NetworkShips.AddNPCShip(squadron[i].Ship, id);
                NetworkShips.AddEnemy(squadron[i], id);
            }
        }

        /// <summary>
        /// Expands the counts into one name per ship. Example: types [A, B] with counts [2, 1] give
        /// A, A, B. NumberOfEachShipType needs an entry for every ship type.
        /// </summary>
        static Grouping ToGrouping(FormationData data)
        {
            Grouping group = new Grouping();
            for (int i = 0; i < data.ShipTypes.Count; i++)
                for (int j = 0; j < data.NumberOfEachShipType[i]; j++)
                    group.EnemyNames.Add(data.ShipTypes[i]);
            return group;
        }

        public void WriteStationPacket()
        {
            // Only fills packetWriter with the station's initial packet; nothing is sent in this
            // method.
            EnemyStation.WriteInitialPacket(packetWriter);
        }

        public void WriteTurretRepairPacket(int turretIndex, int cost)
        {
            SendToRemoteGamers(delegate
            {
                packetWriter.Write((byte)PacketType.TurretRepairPacket);
                // Index and cost go out as 32-bit ints, matching the ReadInt32 calls in the
                // TurretRepairPacket case.
                packetWriter.Write(turretIndex);
                packetWriter.Write(cost);
            });
        }

        public void WriteAbaddonRepairPacket(byte gamerId, int cost)
        {
            SendToRemoteGamers(delegate
            {
                packetWriter.Write((byte)PacketType.AbaddonRepairPacket);
                // The gamer id is sent explicitly, and the receiver charges the spending to this
                // id rather than to the packet's sender.
                packetWriter.Write(gamerId);
                packetWriter.Write(cost);
            });
        }

        public void WriteRepelPacket(bool hasEmpEffect)
        {
            // Each ability packet carries only the EMP flag; the receiver runs the ability on the
            // sender's ship.
            SendToRemoteGamers(delegate { packetWriter.Write((byte)PacketType.RepelPacket); packetWriter.Write(hasEmpEffect); });
        }

        public void WriteGravWellPacket(bool hasEmpEffect)
        {
            SendToRemoteGamers(delegate { packetWriter.Write((byte)PacketType.GravWellPacket); packetWriter.Write(hasEmpEffect); });
        }

        public void WriteEnergyWallPacket(bool hasEmpEffect)
        {
            SendToRemoteGamers(delegate { packetWriter.Write((byte)PacketType.EnergyWallPacket); packetWriter.Write(hasEmpEffect); });
        }

        public void WriteRecallPacket()
        {
            // Carries no fields beyond its type; the receiver only shows the recall flash.
            SendToRemoteGamers(delegate { packetWriter.Write((byte)PacketType.RecallPacket); });
        }

        /// <summary>
        /// Drains the local gamer's queue. A packet that fails to read is dropped, as in the other
        /// screens' loops, so one bad packet does not stop the rest.
        /// </summary>
        public void ReceivePackets()
        {
            // Only the first local gamer's queue is read, the same gamer the Write methods send
            // from.
            LocalNetworkGamer gamer = NetworkSession.LocalGamers[0];
            // Adds a score for every gamer, those who joined late too.
            LocalGameData.MultiplayerScores.Initialize(NetworkSession);
            while (gamer.IsDataAvailable)
            {
                try
                {
                    NetworkGamer sender;
                    // Each call loads a new packet into packetReader. A case that stops reading
                    // early, or throws, does not shift the next packet.
                    gamer.ReceiveData(packetReader, out sender);
                    ReadPacket((PacketType)packetReader.ReadByte(), sender);
                }
                catch (Exception)
                {
                }
            }
        }

        void ReadPacket(PacketType packetType, NetworkGamer sender)
        {
            MultiplayerScores scores = LocalGameData.MultiplayerScores;
            // Looked up once per packet; null when the sender has no ship yet or its ship was
            // removed by a despawn.
            Ship remoteShip = NetworkShips.DoesPlayerShipExist(sender.Id) ? NetworkShips.GetPlayerShip(sender.Id) : null;
            switch (packetType)
            {
                case PacketType.DamagePacket:
                    {
                        DamageType damageType = (DamageType)packetReader.ReadByte();
                        float damage = packetReader.ReadSingle();
                        int victimId = packetReader.ReadByte();
                        NetworkEntityType victimNetType = (NetworkEntityType)packetReader.ReadByte();
                        NetworkEntityType attackerNetType = (NetworkEntityType)packetReader.ReadByte();
                        bool hasEmpEffect = packetReader.ReadBoolean();
                        // The sender's own ship, or an NPC; a hit on another player's ship is applied by its owner.
                        Ship victim = victimNetType == NetworkEntityType.PlayerType ? remoteShip : (NetworkShips.DoesNPCShipExist(victimId) ? NetworkShips.GetNPCShip(victimId) : null);
                        if (victim != null)
                            victim.ProcessLocalCollision(damage, damageType, hasEmpEffect);
                        // Only player damage to enemies counts toward the sender's score.
                        if (attackerNetType == NetworkEntityType.PlayerType && victimNetType == NetworkEntityType.EnemyType)
                            scores.AddDamage(damage, sender.Id);
                        break;
                    }
                case PacketType.PlayerDespawnPacket:
                    {
                        bool killed = packetReader.ReadBoolean();
                        int killerId = packetReader.ReadByte();
                        // Both fields are read before this check, though nothing else in the
                        // packet follows.
                        if (remoteShip == null) break;
                        if (killed)
                        {
                            remoteShip.ExplodeShip();
                            scores.AddDeath(sender.Id);
                            if (LocalGameData.GameMode == GameMode.Deathmatch) scores.AddKill(killerId);
                        }
                        else
                            remoteShip.BeginWarpOut();
                        // Removing the ship means the gamer's next PlayerShipPacket creates a
                        // fresh one in the PlayerShipPacket case.
                        NetworkShips.RemovePlayerShip(sender.Id);
                        break;
                    }
                case PacketType.EnemyDeathPacket:
                    {
                        int id = packetReader.ReadByte();
                        NetworkEntityType killerNetType = (NetworkEntityType)packetReader.ReadByte();
                        // An id that is not registered, such as one already destroyed, is ignored
                        // without scoring.
                        if (!NetworkShips.DoesNPCShipExist(id)) break;
                        Ship ship = NetworkShips.GetNPCShip(id);
                        if (killerNetType == NetworkEntityType.PlayerType)
                            scores.AddKill((int)ship.Attributes.ShipValue, sender.Id);
                        ship.ExplodeShip();
                        break;
                    }
                case PacketType.PlayerShipPacket:
                    if (remoteShip == null)
                    {
                        // A gamer's ship is made the first time its packets arrive, in the starting ship.
                        remoteShip = AddShip(Vector2.Zero, EntityType.PLAYER_TYPE, NetworkEntityType.RemotePlayerType, false);
                        // The ship starts at the origin in the starting fighter; ReadPlayerPacket
                        // then applies the state the packet carries.
                        remoteShip.LoadContent("playerfighter1");
                        // Marking it remote and networked keeps the local game from driving it;
                        // its state comes only from the sender's packets.
                        remoteShip.IsLocal = false;
                        remoteShip.IsNetworked = true;
                        NetworkShips.AddPlayerShip(remoteShip, sender.Id);
                    }
                    remoteShip.ReadPlayerPacket(packetReader, GameTime, TimeSpan.Zero, true);
                    break;
                case PacketType.FormationPacket:
                    {
                        string formationString = packetReader.ReadString();
                        Vector2 position = packetReader.ReadVector2();
                        bool isSupply = packetReader.ReadBoolean();
                        // Spawns the same grouping the host described, at the host's position,
                        // before binding the ids that follow in the packet.
                        Formation formation = Spawner.SpawnScriptedGrouping(ToGrouping(Scene.content.Load<FormationData>(formationString)), position, isSupply);
                        ReadEnemyIds(formation.Squadron);
                        break;
                    }
                case PacketType.EscortPacket:
                    {
                        string formationString = packetReader.ReadString();
                        Vector2 position = packetReader.ReadVector2();
                        bool isSupply = packetReader.ReadBoolean();
                        Enemy carrier = NetworkShips.GetEnemy(packetReader.ReadByte());
                        // Applied to the carrier's formation before the new escorts are added to
                        // it.
                        carrier.Formation.SetShipsReturned();
                        Spawner.SpawnEscortGroupingNoWarp(ToGrouping(Scene.content.Load<FormationData>(formationString)), position, isSupply, carrier.Formation);
                        // Binds the tail of the carrier's squadron, which now ends with the
                        // escorts just spawned.
                        ReadEnemyIds(carrier.Formation.Squadron);
                        break;
                    }
                case PacketType.EnemySyncPacket:
                    {
                        int id = packetReader.ReadByte();
                        // For an unknown id the rest of the packet is left unread, which is
                        // harmless since the next packet replaces the reader's contents.
                        if (NetworkShips.DoesEnemyExist(id))
                            NetworkShips.GetEnemy(id).ReadEnemySyncPacket(packetReader);
                        break;
                    }
                case PacketType.BasePacket:
                    PlayerBase.ReadBaseSyncPacket(packetReader);
                    break;
                case PacketType.StationPacket:
                    EnemyStation.ReadPacket(packetReader);
                    break;
                case PacketType.TurretRepairPacket:
                    {
                        int turretIndex = packetReader.ReadInt32();
                        int cost = packetReader.ReadInt32();
                        // Applies the repair for the sender's ship and credits its cost as
                        // spending by the sender.
                        UpgradeTurret(turretIndex, remoteShip, false, cost);
                        scores.AddGreenSpent(cost, sender.Id);
                        break;
                    }
                case PacketType.AbaddonRepairPacket:
                    {
                        byte id = packetReader.ReadByte();
                        // The repair and the spending credit both use the id in the packet, not
                        // the sender's id.
                        Player.RemoteRepairAbaddon(id);
                        scores.AddGreenSpent(packetReader.ReadInt32(), id);
                        break;
                    }
                case PacketType.RepelPacket:
                    remoteShip.Repel(this, packetReader.ReadBoolean());
                    break;
                case PacketType.GravWellPacket:
                    remoteShip.DispenseGravWell(this, packetReader.ReadBoolean());
                    break;
                case PacketType.EnergyWallPacket:
                    remoteShip.DispenseEnergyWall(this, packetReader.ReadBoolean());
                    break;
                case PacketType.RecallPacket:
                    {
                        // The recall flash at the base, as Player shows it for its own ship.
                        int maxRadius = (int)remoteShip.Attributes.CollisionRadius;
                        for (int i = 0; i < maxRadius; i++)
                        {
                            Vector2 particleDirection = AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi));
                            float distance = RandomMath.RandomBetween(0.0f, maxRadius);
                            // Each particle's velocity points the same way as its offset and grows
                            // with distance, so the flash spreads outward from the base.
                            WarpInParticles.AddParticle(new Vector3(PlayerBase.Ship.K.position, 0) + new Vector3(particleDirection, 0) * distance, new Vector3(particleDirection, 0) * 20f * distance);
                        }
                        break;
                    }
                case PacketType.GameDataRequestPacket:
                    {
                        // A gamer joining the match in progress gets the level angle and the enemy station.
                        byte id = packetReader.ReadByte();
                        // A joiner who has already left is skipped.
                        NetworkGamer joiner = NetworkSession.FindGamerById(id);
                        if (joiner == null) break;
                        // The reply goes only to the joiner. ReliableInOrder keeps it in order
                        // with the joiner's other in-order packets.
                        packetWriter.Write((byte)PacketType.AnglePacket);
                        packetWriter.Write(LocalGameData.CurrentLevelAngle);
                        packetWriter.Write(LocalGameData.CurrentLevel);
                        NetworkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder, joiner);
                        if (EnemyStation.IsCreated)
                            EnemyStation.WriteExistingPacket(packetWriter, id);
                        break;
                    }
                case PacketType.ScoreRequestPacket:
                    // Replies to the requesting gamer alone with this machine's current scores.
                    scores.WriteCurrentScorePacket(packetWriter, NetworkSession.LocalGamers[0].Id);
                    NetworkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.Reliable, sender);
                    break;
                case PacketType.CurrentScorePacket:
                    scores.ReadCurrentScorePacket(packetReader);
                    break;
                case PacketType.TotalScorePacket:
                    scores.ReadTotalScorePacket(packetReader);
                    break;
            }
        }
    }
}
