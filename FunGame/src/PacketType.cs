/*
 * Names each kind of network packet. Members get implicit integer values that count up from zero
 * in the order they are declared, so inserting or reordering an entry changes the number of every
 * member after it.
 */
namespace FunGame
{
    public enum PacketType {
		DamagePacket,
		PlayerDespawnPacket,
		EnemyDeathPacket,
		PlayerShipPacket,
		PlayerSpawnPacket,
		AnglePacket,
		AngleRecievedPacked,
		StartPacket,
		FormationPacket,
		EnemySyncPacket,
		KinematicPacket,
		RepelPacket,
		EscortPacket,
		TurretRepairPacket,
		GameDataRequestPacket,
		AbaddonPacket,
		ExistingFormationPacket,
		ExistingPlayerPacket,
		LobbyPacket,
		CurrentScorePacket,
		TotalScorePacket,
		ScoreRequestPacket,
		ReadyPacket,
		BasePacket,
		AbaddonRepairPacket,
		StationPacket,
		AbaddonDeathPacket,
		CashPacket,
		RecallPacket,
        GravWellPacket,
        EnergyWallPacket
	}
}
