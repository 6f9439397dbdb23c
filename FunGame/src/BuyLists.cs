/*
 * Builds, for each story level, the set of player ships, fixed guns and turrets that the purchase
 * menus can offer. The set is held in three static dictionaries keyed by name and shared by the
 * whole program. LoadStoryModeLists first empties all three lists, then loads each attribute asset
 * through the supplied ContentManager. Each asset is filed under the Name read from the loaded
 * asset, not under its asset path. Menus such as the turret menu then read the lists, either by
 * enumerating them or by looking up a name. Looking up a name that the current level did not load
 * throws, and calling the loader again for another level replaces the whole catalogue.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// Being static, there is exactly one catalogue at a time, so every reader sees whatever the
    /// latest LoadStoryModeLists call or direct Add calls left in the lists.
    /// </summary>
    public static class BuyLists
    {
        /// <summary>
        /// Player ship attributes, keyed by each loaded asset's Name; the field is public and
        /// mutable, so code outside this class can change it directly.
        /// </summary>
        public static Dictionary<string, ShipAttributes> ShipList = new Dictionary<string, ShipAttributes>();
        /// <summary>
        /// Fixed-gun attributes; turrets use the same WeaponAttributes type, so which list a weapon
        /// is added to decides which lookup method can find it.
        /// </summary>
        public static Dictionary<string, WeaponAttributes> FixedGunList = new Dictionary<string, WeaponAttributes>();
        /// <summary>
        /// Turret attributes; TurretBuyListMenu enumerates this list to build its entries and looks
        /// names up in it for specs and purchases.
        /// </summary>
        public static Dictionary<string, WeaponAttributes> TurretList = new Dictionary<string, WeaponAttributes>();

        /// <summary>
        /// Uses Dictionary.Add, so a second ship with a name already present throws
        /// ArgumentException instead of replacing the first; this is why the loader clears before
        /// refilling.
        /// </summary>
        public static void AddShip(string name, ShipAttributes shipAttributes)
        {
            ShipList.Add(name, shipAttributes);
        }

        /// <summary>
        /// Same duplicate rule as AddShip: a fixed gun whose name is already in the list throws.
        /// </summary>
        public static void AddFixedGun(string name, WeaponAttributes attributes)
        {
            FixedGunList.Add(name, attributes);
        }

        /// <summary>
        /// Same duplicate rule: a turret name already in TurretList throws.
        /// </summary>
        public static void AddTurret(string name, WeaponAttributes attributes)
        {
            TurretList.Add(name, attributes);
        }

        /// <summary>
        /// Uses the indexer, so a name not loaded for the current level throws KeyNotFoundException
        /// rather than returning null.
        /// </summary>
        public static ShipAttributes GetShipAttributes(string name)
        {
            return ShipList[name];
        }

        /// <summary>
        /// Throws KeyNotFoundException when the name is absent, like the other lookups.
        /// </summary>
        public static WeaponAttributes GetFixedGunAttributes(string name)
        {
            return FixedGunList[name];
        }

        /// <summary>
        /// Throws for an unknown name; TurretBuyListMenu catches that exception to decide that the
        /// equipped turret has no next level.
        /// </summary>
        public static WeaponAttributes GetTurretAttributes(string name)
        {
            return TurretList[name];
        }

        /// <summary>
        /// Only the lookup tables are emptied; attribute objects already handed to other code stay
        /// referenced there.
        /// </summary>
        public static void ClearLists()
        {
            ShipList.Clear();
            TurretList.Clear();
            FixedGunList.Clear();
        }

        /// <summary>
        /// Fills the lists for one story level. Levels 4 to 8 share one cumulative branch, where
        /// each higher level adds items on top of the lower ones. Level 3 gets a small laser-only
        /// set. Levels 1 and 2 get a set with no gunboats and no bomb, rail or flame weapons. Any
        /// other value, such as 0, a negative number or 9, gets everything. Items are loaded and
        /// added one at a time, so a load failure or a duplicate Name stops the method partway and
        /// leaves the lists partly filled.
        /// </summary>
        public static void LoadStoryModeLists(int level, ContentManager content)
        {
            // This must come first, because Add throws on a name already present; reloading
            // without clearing would fail on the first repeated item.
            ClearLists();
            // Levels 4 to 8 start from a common base of eight ships (fighter, bomber, frigate and
            // gunboat at tiers 1 and 2), nine fixed guns and nine turrets, and the nested checks
            // below add more as the level rises. For example, level 4 ends with 8 ships, 9 fixed
            // guns and 9 turrets, while level 8 ends with 12, 18 and 15.
            if (level == 4 || level == 5 || level == 6 || level == 7 || level == 8)
            {
                // Each statement loads one asset, reads its Name and files it under that name; the
                // locals are only reused scratch variables. The key comes from the asset's content
                // rather than the path passed to Load, so two assets carrying the same Name would
                // collide in Add.
                ShipAttributes shipAtt = content.Load<ShipAttributes>("PlayerFighter1"); string shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerBomber1"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFrigate1"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerGunboat1"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFighter2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerBomber2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFrigate2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerGunboat2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);

                // Laser guns, rocket launchers and beam guns at tiers 1 to 3 form the base
                // fixed-gun set for levels 4 to 8.
                WeaponAttributes weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun1"); string weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);

                // Laser, beam and rocket turrets at tiers 1 to 3 form the base turret set for
                // levels 4 to 8.
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);

                // From level 5 upward, seeker turrets go into TurretList and bomb guns into
                // FixedGunList, so level 5 has 8 ships, 12 fixed guns and 12 turrets.
                if (level == 5 || level == 6 || level == 7 || level == 8)
                {
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);

                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBombGun1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBombGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBombGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                }

                // From level 6 upward, the tier-3 ship of each of the four kinds and the rail
                // turrets are added, so level 6 has 12 ships, 12 fixed guns and 15 turrets.
                if (level == 6 || level == 7 || level == 8)
                {
                    shipAtt = content.Load<ShipAttributes>("PlayerFighter3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                    shipAtt = content.Load<ShipAttributes>("PlayerBomber3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                    shipAtt = content.Load<ShipAttributes>("PlayerFrigate3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                    shipAtt = content.Load<ShipAttributes>("PlayerGunboat3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);

                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                }

                // From level 7 upward, rail guns are added as fixed guns, raising the count to 15.
                if (level == 7 || level == 8)
                {
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailGun1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                }

                // Only level 8 adds flame guns, which gives it the same items as the final
                // fallback branch (12 ships, 18 fixed guns, 15 turrets), though added in a
                // different order.
                if (level == 8)
                {
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerFlameGun1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerFlameGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                    weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerFlameGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                }
            }
            else if (level == 3)
            {
                // Level 3 offers the smallest set: the tier-1 fighter and bomber, the three laser
                // guns and the three laser turrets. The locals are declared again because each
                // branch has its own scope.
                ShipAttributes shipAtt = content.Load<ShipAttributes>("PlayerFighter1"); string shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerBomber1"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);

                WeaponAttributes weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun1"); string weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);

                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
            }
            else if (level == 1 || level == 2)
            {
                // Levels 1 and 2 share one set: fighters, bombers and frigates at all three tiers,
                // 9 ships, with no gunboats.
                ShipAttributes shipAtt = content.Load<ShipAttributes>("PlayerFighter1"); string shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerBomber1"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFrigate1"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFighter2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerBomber2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFrigate2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFighter3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerBomber3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFrigate3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);

                // Nine fixed guns: laser guns, rocket launchers and beam guns at tiers 1 to 3,
                // with no bomb, rail or flame guns.
                WeaponAttributes weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun1"); string weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);

                // Twelve turrets: laser, beam, seeker and rocket at tiers 1 to 3. Seeker turrets
                // appear here even though levels 3 and 4 do not have them.
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
            }
            else
            {
                // Any level not matched above, including 0, negative values and anything above 8,
                // gets every item, starting with all four ship kinds at three tiers, 12 ships in
                // all.
                ShipAttributes shipAtt = content.Load<ShipAttributes>("PlayerFighter1"); string shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerBomber1"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFrigate1"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFighter2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerBomber2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFrigate2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFighter3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerBomber3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerFrigate3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerGunboat1"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerGunboat2"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);
                shipAtt = content.Load<ShipAttributes>("PlayerGunboat3"); shipName = shipAtt.Name; AddShip(shipName, shipAtt);

                // All six fixed-gun families at three tiers make 18 entries, the only branch
                // besides level 8 that includes flame guns.
                WeaponAttributes weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun1"); string weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketLauncher3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBombGun1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBombGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBombGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailGun1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerFlameGun1"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerFlameGun2"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerFlameGun3"); weaponName = weaponAtt.Name; AddFixedGun(weaponName, weaponAtt);

                // All five turret families at three tiers make 15 entries.
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerLaserTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerBeamTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerSeekerTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRocketTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret1"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret2"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
                weaponAtt = content.Load<WeaponAttributes>("Weapons/PlayerRailTurret3"); weaponName = weaponAtt.Name; AddTurret(weaponName, weaponAtt);
            }
        }
    }
}
