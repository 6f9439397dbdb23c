/*
 * Declares the enums used by the game's data. Content readers cast stored 32-bit integers into
 * several of them, including weapon, projectile, damage, orb and communication face types. Each
 * member's number is what data files hold. Inserting or reordering members therefore changes the
 * meaning of data that is already stored.
 */
namespace SharedContent
{
    public enum WeaponType
    {
        Fixed,
        Turret,
    }

    public enum ProjectileType
    {
        Laser,
        Rocket,
        Bomb,
        Beam,
        Seeker,
        ShockWave,
        /// <summary>
        /// NULL_TYPE sits at 6 between real types, which makes CloudOfDeath 7 and WallOfDeath 8.
        /// Moving it would renumber those two.
        /// </summary>
        NULL_TYPE,
        CloudOfDeath,
        WallOfDeath
    }

    public enum DamageType
    {
        Normal,
        Shield,
        Armor,
        Energy,
        Healing,
        HealShield,
        HealArmor,
        HealEnergy
    }

    public enum PowerOrbLevels
    {
        /// <summary>
        /// Starting at 1 gives Shiny 2, Glowing 3 and Radiating 4, so a stored 0 matches no named
        /// level.
        /// </summary>
        Basic = 1, // lowest level
        Shiny, // low level
        Glowing, // mid level
        Radiating // top level
    }

    public enum PowerOrbTypes
    {
        Ruby,
        Emerald,
        Pearl,
        Sapphire,
        Topaz
    }

    public enum PowerOrbAbility
    {
        None,
        Magnet,
        Ninja
    }

    public enum ShipType
    {
        PlayerFighter1,
        PlayerFighter2,
        PlayerFighter3,
        PlayerFighter4,
        PlayerGunBoat1,
        PlayerGunBoat2,
        PlayerGunBoat3,
        PlayerGunBoat4,
        PlayerFrigate1,
        PlayerFrigate2,
        PlayerFrigate3,
        PlayerFrigate4,
        PlayerBomber1,
        PlayerBomber2,
        PlayerBomber3,
        PlayerBomber4,
        PlayerCruiser1,
        PlayerCarrier,
        EnemyFrigateHealer1,
        EnemyFighterBeam1,
        EnemyFighterRocket1,
        EnemyFighterBeam2,
        EnemyFighterRocket2,
        EnemyFighterSeeker1,
        EnemyFighterSeeker2,
        EnemyGunBoatLaser1,
        EnemyGunBoatLaserT1,
        EnemyGunBoatBeam1,
        EnemyFrigateRS1,
        EnemyFrigateSmall1,
        EnemyDestroyerBeam1,
        EnemyDestroyerLaser1,
        EnemyDestroyerRocket1,
        EnemyTransport1,
        EnemyTransport2,
        EnemyCruiser1,
        EnemyCarrierLaser1,
        EnemyCarrierBeam1,
        EnemyStation1,
        /// <summary>
        /// PlayerFighter1 is 0, so EnemyStation1 is 38 and the explicit 39 follows it directly. A
        /// member added before None would also get 39 and share None's value.
        /// </summary>
        None = 39
    }

    public enum CommunicationFace
    {
        Player,
        Enemy,
        Station,
        Commander,
        Boss
    }

    public enum ShipSizeType
    {
        Small,
        Medium,
        Large,
        ExtraLarge,
        Station,
    }
}
