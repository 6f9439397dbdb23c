#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SharedContent;
#endregion

//this class is a container for a projectile
namespace FunGame
{
    public class Projectile : Entity
    {
        public EntityType ownerType;
        public NetworkEntityType netType;
        //the projectile's attributes, including flag data for projectile type, plus
        //data for how it's updated and drawn

        private Ship targetShip;
        private ProjectileAttributes attributes;

        //how long the projectile shoud exist before becomign removable
        private int lifeTime;

        //the projectile's strength factor which is responsible for adjusting
        //the projectiles to give it a downward tapper as it nears the end of it's
        //destructibility shut off (after a certain time, a laser rifle projectile
        //should not do as much damage for instance
        private float strengthFactor;
        //the parent entity's projectileAttributes (used to set the projectile's correct elements
        private WeaponAttributes parentAttributes;

        //the id of the parent (it's owner)
        private int parentNetID;
        private int parentID;
        //used for multiplayer, when I send projectiles to other players, it does not make sense
        //for them to store a reference to the parent's id, it makes sense of them to store
        //a reference to where the projectile came from (it's corresponding turret or fixed gun)
        //so I store the ownership weapon's id as well
        private int weaponID;

        private bool hasEmpEffect;
        private bool isRepelled;
        private bool fromPlayer;
        private DamageType damageType;

        #region properties
        public DamageType DamageType
        {
            get { return damageType; }
            set { damageType = value; }
        }

        public ProjectileAttributes Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }

        public bool HasEmpEffect
        {
            get { return hasEmpEffect; }
            set { hasEmpEffect = value; }
        }

        public bool Repelled
        {
            get { return isRepelled; }
            set { isRepelled = value; }
        }

        #endregion

        public float Speed;

        //is the local PC checking for collisions against ENEMY
        //projectiles, this is a hack to prevent duplicate damage
        public static bool CollisionCheck;


        public float BeamLength = Constants.BeamLength;

        public static int ProjectileDrawCount;
        public static int ProjectileDrawCountGlow;
        /// <summary>
        /// Starts far below the play area so the first emissions stay off-screen before Reset moves
        /// it.
        /// </summary>
        private ParticleSystem.ParticleEmitter particleEmitter = new ParticleSystem.ParticleEmitter(Scene.rocketTrailParticles,
            120, new Vector3(0, -100000000.0f, 0));
        private Vector3 tempVector3 = Vector3.Zero;

        /// <summary>
        /// Pool IDs of ships overlapped on the first update and ignored after; -1 means the slot is
        /// free. Initialize sets both back to -1.
        /// </summary>
        private int ignoreShipID1 = -1;
        private int ignoreShipID2 = -2;

        //used for detecting if a projectile has made it's first step in the
        //game world
        private bool firstUpdate = true;

        //create a couple of convenient delcarations here which are used
        //repeatedly but in separate methods (so this should help
        //memory overhead)
        private List<Ship> newShipList = new List<Ship>(10);
        private List<Ship> newShipListBeam = new List<Ship>(10);
        private OrientedRectangle orRect = new OrientedRectangle();

        //used for flames...randomly off-sets the draw pos
        private Vector2 randomFlameVector = Vector2.Zero;


        public Projectile()
        {
            CurrentSteering = new StaticSteering();
            attributes = new ProjectileAttributes();
        }

        #region Initialization

        public void Initialize(EntityType _ownerType, NetworkEntityType netType,
            int _parentID, int _parentNetID, //the owner of the projectile (for id tracking, and collision detection)
            int _weaponID,
            Scene _scene,//the scene to add splash damage if necessary
            WeaponAttributes _parentWeapon, //the weapon that owns this entity...for blast collision
            Scene scene)
        {
            // Update, collision and Draw all return early while loading is set, until LoadContent
            // clears it.
            loading = true;

            //initialize the entity
            base.Initialize();

            //set references

            ownerType = _ownerType;
            // The owner type stays in ownerType; the entity's own type is always projectile.
            type = EntityType.PROJECTILE_TYPE;
            this.netType = netType;
            parentAttributes = _parentWeapon;

            parentID = _parentID;
            parentNetID = _parentNetID;
            weaponID = _weaponID;
            scene = _scene;

            //set the default values
            lifeTime = 0;
            color = Color.White;
            BeamLength = Constants.BeamLength;

            //ensure that the new particles don't start spewing out of a previous trailing position
            particleEmitter.Reset(new Vector3(9999999, 9999999, 0));

            //get the right particle system for the right projectile owner
            if (ownerType == EntityType.ENEMY_TYPE) { particleEmitter.SetParticleSystem(_scene.EnemySeekerTrailParticles); }
            else { particleEmitter.SetParticleSystem(_scene.SeekerTrailParticles); }


            //reset target


            targetShip = null;


            firstUpdate = true;
            hasEmpEffect = false;
            isRepelled = false;
            fromPlayer = false;


            ignoreShipID1 = -1;
            ignoreShipID2 = -1;

            //copy the parent weapon's projectile speed
            Speed = _parentWeapon.ProjectileSpeed;

            //prevent the particle system for every flaming projectile to emit from the center
            //all the time
            randomFlameVector = RandomMath.RandomDirection() * 256.0f;
        }

        //LoadContent:  the method takes a pointer to a string that initializes the projectile using
        //a pointer to the projectiles attributes for its path -- this should change at some point to fit the projectile removedFlag list
        //architecture
        public override void LoadContent(String fileString)
        {
            //store attriubutes

            attributes = ProjectileTextures.GetAttributes(fileString);
            // Enemy shots swap to their enemy-coloured textures; the match is exact and
            // case-sensitive, which is why both seeker spellings are listed.
            if (ownerType == EntityType.ENEMY_TYPE)
            {
                if (attributes.FileName == "Images\\Laser1") { attributes.FileName = "Images\\Laser1enemy"; }
                if (attributes.FileName == "Images\\Beam") { attributes.FileName = "Images\\BeamEnemy"; }
                if (attributes.FileName == "Images\\LaserT") { attributes.FileName = "Images\\LaserTenemy"; }
                if (attributes.FileName == "Images\\seeker") { attributes.FileName = "Images\\seekerenemy"; }
                if (attributes.FileName == "Images\\Seeker") { attributes.FileName = "Images\\Seekerenemy"; }
                if (attributes.FileName == "Images\\Missile") { attributes.FileName = "Images\\Missileenemy"; }
                if (attributes.FileName == "Images\\Rail") { attributes.FileName = "Images\\RailEnemy"; }
            }
            // An empty file name leaves sprite and origin unchanged.
            if (attributes.FileName != "")
            {
                //set the textures
                sprite = ProjectileTextures.GetTexture(attributes.FileName);

                //interesting note:  we don't have to set the current texture because we're sharing a static array


                //set the origin based on the center of whichever texture it has 
                origin = new Vector2(sprite.Width / 2, sprite.Height / 2);
            }
            scale = attributes.Scale;


            glowAmount = 0.0f;

            //OK to draw now
            loading = false;
        }
        #endregion

        //allow pickup damage multipliers to affect projectiles
        public void AddMultiplier(float multiplier)
        {
            attributes.DamageStrength *= multiplier;
        }

        public void AmplifyRange(float multiplier)
        {
            // The cast truncates, e.g. 1500 times 1.3 = 1950.
            attributes.ExpiryTime =
                (int)(attributes.ExpiryTime * multiplier);
        }

        #region Update and Draw

        public void Update(GameTime gameTime, Scene scene)
        {
            // Truncated to whole milliseconds, so lifeTime can run behind game time.
            int timeElapsed = (int)gameTime.ElapsedGameTime.TotalMilliseconds;

            base.Update(gameTime);
            tempVector3.X = K.position.X;
            tempVector3.Y = K.position.Y;

            if (loading)
            {
                return;
            }

            lifeTime += timeElapsed;

            //adjust the glow of this guy if he's one of the special
            //projectiles(beams/missiles)

            if (attributes.ProjectileType == ProjectileType.Beam ||
                attributes.FileName.Contains("line") ||
                (attributes.ProjectileType == ProjectileType.Rocket && Scene.camera.zoom > 0.06f))
            {
                // Pulses glow between 0.5 and 1.0 and alpha around 0.7 of full, for beams, line
                // sprites and missiles when zoomed in.
                glowAmount = 0.5f +
                    Math.Abs((float)Math.Sin(lifeTime / 60.0f) / 2.0f);

                color.A = (byte)(255.0f * (0.7f +
                    (float)Math.Sin(lifeTime / 30.0f) / 4.0f));
            }
            else
            {
                glowAmount = 0.0f;
            }
            if (attributes.ProjectileType == ProjectileType.Rocket)
            {
                K.rotation = 0.25f;
            }

            if (attributes.Name.Contains("Fire"))
            {
                K.rotation = 0.1f;
            }

            //scale up laser bullets, if we're really zoomed out
            if (attributes.ProjectileType == ProjectileType.Laser && Scene.camera.zoom <
                0.09)
            {
                // Below zoom 0.09 bullets grow towards twice their base scale, e.g. zoom 0.045
                // gives (0.045/0.09)*s + s = 1.5s, so they stay visible when zoomed far out.
                scale = (0.09f - Scene.camera.zoom) /
                    0.09f *
                    Attributes.Scale + Attributes.Scale;
            }
            else if (attributes.Name.Contains("Fire"))
            {
                // Flame sprites keep growing by 0.2 each frame for their whole life.
                scale += 0.2f;
            }
            else
            {
                scale = Attributes.Scale;
            }
            //adjust the trails, particle of seekers...
            if (attributes.ProjectileType == ProjectileType.Seeker)
            {
                float distNear = 700.0f / Scene.camera.zoom;

                //if the projectile is outside the camera scene,
                //it will look retarded because we're multiplying 
                //ship velocity by time elapsed, which if it's got a value
                //of 200 ms, will send the particle behind the camera, while
                //always still being 'inside' the camera scene
                if (Vector2.DistanceSquared(Scene.camera.K.position, K.position) < distNear * distNear)
                {
                    if (ownerType == EntityType.PLAYER_TYPE)
                    {
                        scene.SeekerTrailParticles.AddParticle(tempVector3 -
                            new Vector3(scene.Player.Ship.K.velocity, 0.0f),
                            Vector3.Zero);

                    }
                    else
                    {
                        scene.EnemySeekerTrailParticles.AddParticle(tempVector3 -
                            new Vector3(scene.Player.Ship.K.velocity, 0.0f),
                            Vector3.Zero);
                    }
                }

                //call the steering method for the per-frame update
                if (targetShip != null && !targetShip.Removable && !isRepelled)
                {

                    Steering.ProjectilePursueSteering(this, targetShip, parentAttributes.ProjectileAccel);
                }
                else if (targetShip != null && targetShip.Removable)
                {
                    GetNearestEnemyTarget(scene);
                }

            }
            //update the particle emitter for this projectile
            else if (attributes.ProjectileType == ProjectileType.Rocket)
            {
                particleEmitter.Update(timeElapsed, tempVector3 -
                    new Vector3(scene.Player.Ship.K.velocity, 0.0f));
            }

            if (attributes.ProjectileType != ProjectileType.Beam)
            {
                // Goes from 1 at spawn down to 0 at ExpiryTime, e.g. ExpiryTime 2000 and lifeTime
                // 500 gives 0.75; at 0 or below the projectile is flagged for removal.
                strengthFactor = (attributes.ExpiryTime - (float)lifeTime) /
                    (float)(attributes.ExpiryTime);

                if (strengthFactor <= 0.0f)
                {
                    removalFlag = true;
                }

                if (attributes.Name.Contains("Fire"))
                {
                    // Flame projectiles fade as they age; strengthFactor^0.8 keeps them visible
                    // longer than a linear fade.
                    color.A = (byte)(255.0 * Math.Pow(strengthFactor, 0.8f));
                }
                // Splash projectiles detonate where they time out, not only on impact.
                if (removalFlag && attributes.SplashDamageRadius > 0.0f)
                {
                    scene.AddSplashDamage(K.position,
                         attributes.SplashDamageRadius,
                         attributes.DamageStrength,
                         ownerType,
                         netType,
                         parentNetID,
                         color,
                         attributes.ProjectileType,
                         hasEmpEffect);
                }
            }
        }

        public void UpdateNonBeamCollision(Scene scene)
        {
            //this solves a potential problem of making projectiles part of the
            //entity node, in case this is called when not all the data has been
            //loaded
            if (loading)
            {
                return;
            }

            //BEAMS ARE NOT UPDATED IN THE NON-BEAM COLLISION 
            if (attributes.ProjectileType == ProjectileType.Beam ||
                attributes.ProjectileType == ProjectileType.NULL_TYPE)
            {
                return;
            }

            List<Ship> shipList = null;

            if (ownerType == EntityType.PLAYER_TYPE)
            {
                shipList = scene.EnemyShips;
            }
            else
            {
                shipList = scene.FriendlyShips;
            }

            if (ownerType == EntityType.PLAYER_TYPE)
            {
                // Raised while the local player's projectiles test for hits and lowered
                // afterwards, so other code can tell this check is running and not apply the same
                // damage twice.
                Projectile.CollisionCheck = true;
            }

            CheckCollisions(shipList, scene);

            //if we're in multiplayer, check against the remote player ships
            if (scene.NetworkSession != null)
            {
                if (scene.LocalGameData.FriendlyFire)
                {
                    //flush the local newShipList each frame
                    newShipList.Clear();
                    if (netType == NetworkEntityType.PlayerType)
                    {
                        lock (scene.NetworkShips.SyncObject)
                        {

                            foreach (KeyValuePair<int, Ship> pair in
                                scene.NetworkShips.playerShips)
                            {
                                newShipList.Add(pair.Value);
                            }
                        }

                        //if it's the local player, we have to add the remote players
                        //as aggressors

                        //make sure the projectile is not able to damage the parent (because it
                        //does not pull out the parent from the list, and it's always the closest object to the collision)
                        newShipList.Remove(scene.Player.Ship);

                        CheckCollisions(newShipList, scene);
                    }
                    newShipList.Clear();
                    // Projectiles from remote players are tested only against the local ship, so
                    // each machine rolls damage for its own player.
                    if (netType == NetworkEntityType.RemotePlayerType &&
                        !scene.Player.Ship.Removable)
                    {
                        newShipList.Add(scene.Player.Ship);
                        CheckCollisions(newShipList, scene);
                    }
                }
            }
            // Energy walls are tested last, so a projectile that hit a ship in the same frame can
            // still take energy from a wall.
            CheckCrossCollisions(scene);

            if (ownerType == EntityType.PLAYER_TYPE)
            {
                Projectile.CollisionCheck = false;
            }
            // Only after the first full collision pass do overlaps count as hits instead of
            // filling the ignore slots.
            firstUpdate = false;
        }

        public void CheckCrossCollisions(Scene scene)
        {
            Pool<MoneyOrb>.Node[] nodes = scene.OrbPool.NodeArray;

            Vector2 temp = Vector2.Zero;
            for (int i = 0; i < nodes.Length; i++)
            {
                // Stops if the pool array was swapped for a shorter one during the loop.
                if (i >= scene.OrbPool.NodeArray.Length)
                {
                    return;
                }
                if (scene.OrbPool.IsNodeActive(nodes[i]))
                {
                    MoneyOrb wallOrb = scene.OrbPool.NodeArray[i].Item;
                    if (wallOrb.OrbType == OrbType.EnergyWall)
                    {
                        // Walls block only projectiles from other owners in deathmatch, and always
                        // block enemy projectiles; base-owned projectiles pass through.
                        if ((scene.LocalGameData.GameMode == GameMode.Deathmatch &&
                            wallOrb.OwnerNetID != parentNetID) || ownerType ==
                            EntityType.ENEMY_TYPE)
                        {
                            if (netType != NetworkEntityType.PlayerBaseType)
                            {
                                orRect.Dimensions = new Vector2(100.0f, 100f);
                                if (Attributes.Name.Contains("Rail"))
                                {
                                    // Rail shots test a 400 by 100 box, longer than other
                                    // projectiles, so fast rail shots don't skip over thin walls
                                    // between frames.
                                    orRect.Dimensions = new Vector2(400, 100f);

                                }
                                orRect.Orientation = K.orientation;
                                orRect.SetPosition(K.position);

                                //check each line of the wall object
                                Vector2 wallVertical = AngleHelper.ToVector(wallOrb.K.orientation);
                                wallVertical *= wallOrb.CurrentWallLength;

                                Vector2 wallHorizontal = AngleHelper.ToVector((float)(wallOrb.K.orientation + Math.PI / 2.0f));
                                wallHorizontal *= wallOrb.CurrentWallLength;

                                if (CollisionHelper.LineOrientedRectangleIntersect(orRect,
                                    wallOrb.K.position - wallVertical / 2.0f,
                                    wallOrb.K.position + wallVertical / 2.0f,
                                    wallOrb.K.orientation, out temp) ||
                                    CollisionHelper.LineOrientedRectangleIntersect(orRect,
                                    wallOrb.K.position - wallHorizontal / 2.0f,
                                    wallOrb.K.position + wallHorizontal / 2.0f,
                                    wallOrb.K.orientation, out temp))
                                {
                                    //reduce the wall's energy
                                    float damage = attributes.DamageStrength;
                                    // Wall damage uses the same game-mode multiplier as ship
                                    // damage.
                                    damage *= Extensions.GetDamageMultiplier(ownerType, scene.LocalGameData.GameMode);

                                    wallOrb.SubtractWallEnergy(damage);
                                    removalFlag = true;
                                }
                            }
                        }


                    }
                }
            }
        }
        public void CheckCollisions(List<Ship> shipList,
            Scene scene)// the scene scene, allows us to create new splash damadge
        {


            //we're gonna store these separately, because they may change as new collisions
            //are called
            float radiusA = attributes.CollisionRadius;
            float radiusSplashDamage = attributes.SplashDamageRadius;
            float tempDamageStrength = attributes.DamageStrength;

            Vector2 temp;

            for (int itr = 0; itr < shipList.Count; itr++)
            {

                //make sure it hasn't changed, without telling us (threading security hole in C#)
                if (itr >= shipList.Count)
                {
                    return;
                }
                Ship ship = shipList[itr];

                //don't do anything if the ship is warping, invulnerable, or undergoing
                //any other random fun stuff that would make it immune
                if (ship.IsWarping)
                {
                    continue;
                }

                temp = ship.K.position - this.K.position;
                float distanceToSquared = temp.LengthSquared();

                float radiusB = ship.Attributes.CollisionRadius;

                //ignore collisions with my parent ships (don't spawn suicidal projectiles man)

                if (ignoreShipID1 != ship.PoolID &&
                    ignoreShipID2 != ship.PoolID &&
                    distanceToSquared < (radiusB + radiusA) * (radiusB + radiusA))
                {
                    // Ships with no rects, invulnerable ships, and a local player whose shields
                    // outlast the hit are tested on the collision circle only; all others must
                    // also contain the point in one of their oriented rects.
                    if (ship.Attributes.NumCollisionRects == 0 ||
                        ship.IsInvulnerable ||
                        (ship == scene.Player.Ship &&
                        ship.Shields > tempDamageStrength *
                        Extensions.GetDamageMultiplier(ownerType, scene.LocalGameData.GameMode)))
                    {
                        // On the first update any overlap is taken to be with the ship that fired
                        // it (or a neighbour at the muzzle); up to two such ships are remembered
                        // and ignored for the rest of the projectile's life instead of being
                        // damaged.
                        if (firstUpdate)
                        {
                            if (ignoreShipID1 < 0)
                            {
                                ignoreShipID1 = ship.PoolID;
                            }
                            else if (ignoreShipID2 < 0)
                            {
                                ignoreShipID2 = ship.PoolID;
                            }
                        }
                        else
                        {
                            removalFlag = true;
                            // The multiplier is applied to a local copy that lives for the whole
                            // call, so the break after a hit keeps it from being applied twice.
                            tempDamageStrength *=
                                    Extensions.GetDamageMultiplier(ownerType, scene.LocalGameData.GameMode);
                            ship.ProcessCollision(tempDamageStrength,
                                damageType, attributes.ProjectileType,
                                netType, parentNetID, hasEmpEffect, true);

                            scene.AddCollisionParticles(this.K.position, this.K.velocity,
                                attributes.ProjectileType, ownerType, ship.IsInvulnerable);

                            if (radiusSplashDamage > 0.0f &&
                                damageType == DamageType.Normal)
                            {
                                // On the circle path, splash uses the base strength; the rect path
                                // below passes the multiplied value.
                                scene.AddSplashDamage(this.K.position,
                                    radiusSplashDamage,
                                    attributes.DamageStrength,
                                    ownerType,
                                    netType,
                                    parentNetID,
                                    color,
                                    attributes.ProjectileType,
                                    hasEmpEffect);
                            }
                            break;
                        }
                    }
                    else
                    {
                        float orientation = ship.K.orientation;
                        foreach (OrientedRectangle rect in ship.CollisionRects)
                        {
                            if (rect.Contains(K.position, orientation))
                            {
                                if (firstUpdate)
                                {
                                    if (ignoreShipID1 < 0)
                                    {
                                        ignoreShipID1 = ship.PoolID;
                                        // Breaking after recording the ignored ID stops the same
                                        // ship filling both ignore slots from two overlapping
                                        // rects.
                                        break;
                                    }
                                    else if (ignoreShipID2 < 0)
                                    {
                                        ignoreShipID2 = ship.PoolID;
                                        break;
                                    }
                                }
                                else
                                {
                                    removalFlag = true;
                                    tempDamageStrength *= Extensions.GetDamageMultiplier(ownerType, scene.LocalGameData.GameMode);
                                    ship.ProcessCollision(tempDamageStrength,
                                      damageType, attributes.ProjectileType,
                                      netType, parentNetID, hasEmpEffect, true);

                                    scene.AddCollisionParticles(this.K.position, this.K.velocity,
                                        attributes.ProjectileType, ownerType, ship.IsInvulnerable);

                                    if (radiusSplashDamage > 0.0f &&
                                        damageType == DamageType.Normal)
                                    {
                                        scene.AddSplashDamage(this.K.position,
                                            radiusSplashDamage, tempDamageStrength,
                                            ownerType,
                                            netType, parentNetID,
                                            color,
                                            attributes.ProjectileType,
                                            hasEmpEffect);
                                    }
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void UpdateBeamCollision(Scene scene)
        {
            //need the if-statement for the beam type cause the ship tha fires it might move before
            //the beam is constructed
            if (!loading)
            {
                if (attributes.ProjectileType == ProjectileType.Beam)
                {
                    Ship owner = scene.GetShip(parentID);
                    Ship temp = null;
                    float minDistance = 100000000f;
                    Vector2 collisionPoint = Vector2.Zero;

                    List<Ship> shipList = null;

                    // A FRIENDLY or higher damage type turns the beam on its own side (the repair
                    // beams), so enemy repair beams check enemy ships and player repair beams
                    // check friendly ones.
                    if ((ownerType == EntityType.PLAYER_TYPE && damageType < DamageType.Healing) ||
                        (ownerType == EntityType.ENEMY_TYPE && damageType >= DamageType.Healing))
                    {
                        shipList = scene.EnemyShips;
                    }
                    else
                    {
                        shipList = scene.FriendlyShips;
                    }

                    CheckBeamCollision(shipList, scene, ref temp, ref minDistance, ref collisionPoint);

                    if (scene.NetworkSession != null)
                    {
                        if (scene.LocalGameData.FriendlyFire)
                        {
                            //if this is an enemy or the local player, check for remote player collisions
                            if (netType == NetworkEntityType.PlayerType)
                            {
                                newShipListBeam.Clear();
                                lock (scene.NetworkShips.SyncObject)
                                {
                                    foreach (KeyValuePair<int, Ship> pair in
                                        scene.NetworkShips.playerShips)
                                    {
                                        newShipListBeam.Add(pair.Value);
                                    }
                                }

                                //make sure the projectile is not able to damage the parent (because it
                                //does not pull out the parent from the list, and it's always the closest object to the collision)
                                newShipListBeam.Remove(scene.Player.Ship);

                                CheckBeamCollision(newShipListBeam, scene,
                                    ref temp, ref minDistance, ref collisionPoint);
                            }
                            if (netType == NetworkEntityType.RemotePlayerType)
                            {
                                newShipListBeam.Clear();
                                if (!scene.Player.Ship.Removable)
                                {
                                    newShipListBeam.Add(scene.Player.Ship);
                                    CheckBeamCollision(newShipListBeam, scene,
                                       ref temp, ref minDistance, ref collisionPoint);
                                }
                            }
                        }
                    }

                    //set the position of the projectile to the owner node's position AND/WITH the
                    //turret's positions offset (if the owner of the beam is a turret that is)
                    Vector2 turretConstructVector;
                    if (parentAttributes.WeaponType == WeaponType.Turret)
                    {
                        // Turret beams start 50 units times the ship scale along the turret's
                        // facing, plus one frame of the owner's velocity so the beam keeps up with
                        // a moving ship.
                        turretConstructVector = AngleHelper.ToVector(owner.Turrets[weaponID].K.orientation);
                        this.K.position = owner.Turrets[weaponID].K.position +
                            owner.K.velocity + turretConstructVector * 50.0f * owner.Scale;
                        this.K.orientation = owner.Turrets[weaponID].K.orientation;
                    }
                    else
                    {
                        this.K.position = owner.FixedGuns[weaponID].K.position +
                            owner.K.velocity;
                        this.K.orientation = owner.K.orientation;
                    }
                    // Runs after the ship checks so a wall nearer than the chosen ship replaces
                    // it: a closer wall hit sets temp to null, and the ship then takes no damage
                    // this frame.
                    CheckBeamCrossCollisions(scene, ref temp, ref minDistance, ref collisionPoint);
                    // temp stays null when nothing was hit, leaving BeamLength at the 100000
                    // sentinel that Draw treats as "no impact" and skips the hit sprite.
                    if (temp != null)
                    {
                        BeamLength = minDistance;

                        if (!temp.IsInvulnerable)
                        {
                            // A shielded local player is hit on the collision circle, so the beam
                            // is pulled back by the radius to end at the shield edge instead of
                            // the centre.
                            if (temp == scene.Player.Ship && temp.Shields > 1.0f)
                            {
                                BeamLength -= temp.Attributes.CollisionRadius;
                            }

                            //if this is the local player's beam, and the beam length is greater than 10000
                            //then scale down the beam's damage
                            float tempDamageStrength = attributes.DamageStrength;
                            tempDamageStrength = attributes.DamageStrength *
                                Extensions.GetDamageMultiplier(ownerType, scene.LocalGameData.GameMode);

                            // Damage fades linearly past 10000 units for the local player's beams,
                            // e.g. length 15000 gives 1 - 5000/10000 = 0.5 of the damage, and
                            // 20000 or more gives 0.
                            if (BeamLength > 10000.0f && owner.NetType == NetworkEntityType.PlayerType)
                            {
                                tempDamageStrength *= Math.Max(
                                    1.0f - (BeamLength - 10000.0f) / 10000.0f, 0.0f);
                            }

                            // The seventh argument receives hasEmpEffect here, where the bullet
                            // path passes true.
                            temp.ProcessCollision(tempDamageStrength,
                                damageType, attributes.ProjectileType, netType, parentNetID,
                                hasEmpEffect, hasEmpEffect);
                        }
                        else
                        {
                            BeamLength -= temp.Attributes.CollisionRadius;
                        }


                        //add a blooming beam explosion when the beam makes contact with a ship
                        if (damageType >= DamageType.Healing)
                        {
                            scene.EnemyRepairParticles.AddParticle(new Vector3(collisionPoint, 0.0f),
                                Vector3.Zero);
                        }
                        else if (ownerType == EntityType.PLAYER_TYPE)
                        {
                            scene.BeamParticles.AddParticle(new Vector3(collisionPoint, 0.0f),
                                Vector3.Zero);
                        }
                        else
                        {
                            scene.EnemyBeamParticles.AddParticle(new Vector3(collisionPoint, 0.0f),
                                Vector3.Zero);
                        }
                    }
                }
            }
        }

        public void CheckBeamCrossCollisions(Scene scene,
            ref Ship temp, ref float minDistance,
            ref Vector2 collisionPoint)
        {
            Pool<MoneyOrb>.Node[] nodes = scene.OrbPool.NodeArray;
            Vector2 tempP1 = Vector2.Zero;
            Vector2 tempP2 = Vector2.Zero;
            MoneyOrb orb = null;
            Ship owner = scene.GetShip(parentID);
            for (int i = 0; i < nodes.Length; i++)
            {
                if (i >= scene.OrbPool.NodeArray.Length)
                {
                    break;
                }
                if (scene.OrbPool.IsNodeActive(nodes[i]))
                {
                    MoneyOrb wallOrb = scene.OrbPool.NodeArray[i].Item;
                    if (wallOrb.OrbType == OrbType.EnergyWall)
                    {
                        if ((scene.LocalGameData.GameMode == GameMode.Deathmatch &&
                            wallOrb.OwnerNetID != parentNetID) || ownerType ==
                            EntityType.ENEMY_TYPE)
                        {
                            if (netType != NetworkEntityType.PlayerBaseType)
                            {
                                //check each line of the wall object
                                Vector2 wallVertical = AngleHelper.ToVector(wallOrb.K.orientation);
                                wallVertical *= wallOrb.CurrentWallLength;

                                Vector2 wallHorizontal = AngleHelper.ToVector((float)(wallOrb.K.orientation + Math.PI / 2.0f));
                                wallHorizontal *= wallOrb.CurrentWallLength;

                                Vector2 beamVector = AngleHelper.ToVector(K.orientation);
                                beamVector *= BeamLength;

                                // The wall is tested as two crossing segments of CurrentWallLength
                                // centred on the orb; the nearer hit to the beam origin wins.
                                if (CollisionHelper.LineLineIntersect(wallOrb.K.position - wallVertical / 2.0f,
                                         wallOrb.K.position + wallVertical / 2.0f,
                                         K.position, K.position + beamVector, out tempP1))
                                {
                                    //make sure this new collision point is shorter
                                    float distance = Vector2.Distance(tempP1, this.K.position);
                                    if (distance < minDistance)
                                    {
                                        temp = null;
                                        minDistance = distance;
                                        collisionPoint = tempP1;
                                        orb = wallOrb;
                                    }
                                }
                                if (CollisionHelper.LineLineIntersect(wallOrb.K.position - wallHorizontal / 2.0f,
                                    wallOrb.K.position + wallHorizontal / 2.0f,
                                    K.position, K.position + beamVector, out tempP2))
                                {
                                    //make sure this new collision point is shorter
                                    float distance = Vector2.Distance(tempP2, this.K.position);
                                    if (distance < minDistance)
                                    {
                                        temp = null;
                                        minDistance = distance;
                                        collisionPoint = tempP2;
                                        orb = wallOrb;
                                    }
                                }

                            }
                        }
                    }
                }
            }

            if (orb != null)
            {
                //if this is the local player's beam, and the beam length is greater than
                //10000.0f, then scale the damage down 
                float damage = attributes.DamageStrength;
                damage = attributes.DamageStrength * Extensions.GetDamageMultiplier(ownerType, scene.LocalGameData.GameMode);

                // Uses the same distance falloff as the ship hit: full damage to 10000 units, none
                // at 20000.
                if (minDistance > 10000.0f && owner.NetType == NetworkEntityType.PlayerType)
                {
                    damage *= Math.Max(1.0f -
                        (minDistance - 10000.0f) / 10000.0f,
                        0.0f);
                }
                orb.SubtractWallEnergy(damage);
                BeamLength = minDistance;
                //add a blooming beam explosion when the beam makes contact with a wall
                if (ownerType == EntityType.PLAYER_TYPE)
                {
                    scene.BeamParticles.AddParticle(new Vector3(collisionPoint, 0.0f),
                        Vector3.Zero);
                }
                else
                {
                    scene.EnemyBeamParticles.AddParticle(new Vector3(collisionPoint, 0.0f),
                        Vector3.Zero);
                }
            }
        }

        public void CheckBeamCollision(List<Ship> shipList,
            Scene scene,//the scene we're testing against
            ref Ship temp, //a pointer to the ship we're testing for collisions, used
            //to check all of the parents childern ships
            ref float minDistance,//the aggregator used to mark the closest point to the parent
            ref Vector2 collisionPoint)
        {

            // Every call resets BeamLength to the 100000 sentinel before measuring, so a second
            // CheckBeamCollision in the same frame (remote ship lists) casts its ray at full
            // length again; minDistance, not BeamLength, carries the nearest hit across calls.
            BeamLength = Constants.BeamLength;
            Ship owner = scene.GetShip(parentID);
            Vector2 tempCollisionPoint = Vector2.Zero;
            Vector2 tempVector;

            CircleLineCollisionResult circlePoint;
            foreach (Ship foe in shipList)
            {
                if (foe.IsWarping)
                {
                    continue;
                }

                tempVector = AngleHelper.ToVector(K.orientation);
                tempVector *= BeamLength;
                circlePoint = new CircleLineCollisionResult();

                //make sure we're not coming back around and checking for collidion with the ship we fired this from
                if (foe.PoolID != owner.PoolID &&
                    //make sure the circle check succeeds for ship B first
                    CollisionHelper.CircleLineCollide(foe.K.position, foe.Attributes.CollisionRadius,
                    //send the line between the beam and the endpoint it's trying to reach for the circle check
                    K.position, K.position + tempVector, ref circlePoint))
                {
                    //if the ship has some collision rects, and isn't
                    //invulnerable or any other bull...check for collision against the rects
                    //too
                    if (foe.Attributes.NumCollisionRects > 0 &&
                        !foe.IsInvulnerable)
                    {
                        // A local player whose shields outlast the hit falls through to the circle
                        // test, so the beam stops at the shield instead of the hull.
                        if (foe != scene.Player.Ship ||
                            !(foe.Shields > attributes.DamageStrength *
                            Extensions.GetDamageMultiplier(ownerType, scene.LocalGameData.GameMode)))
                        {

                            foreach (OrientedRectangle rect in foe.CollisionRects)
                            {
                                if (CollisionHelper.LineOrientedRectangleIntersect(rect,
                                //will the line create a collision point?
                                    this.K.position, //line start
                                    this.K.position + tempVector, //line end
                                    foe.K.orientation, //ship rotation
                                    out tempCollisionPoint))
                                {
                                    //make sure the new collision point is closer
                                    float rectDistance = Vector2.Distance(tempCollisionPoint,
                                        this.K.position);

                                    if (rectDistance < minDistance)
                                    {
                                        //it is, so mark the ship as a possible beam collision
                                        //victim
                                        temp = foe;
                                        minDistance = rectDistance;
                                        collisionPoint = tempCollisionPoint;
                                    }
                                }
                            }
                            // A rect-tested ship never falls back to the circle point, even when
                            // no rect was crossed.
                            continue;
                        }
                    }
                    //at this point, there is either no rects for this ship, or the player ship
                    //is shielded...so cauase damage on circle intersection
                    //if the ship is marked as invulnerable OR the ship has no collision rects,
                    //than mark it as a victim of the shot
                    float newDistance = Vector2.Distance(circlePoint.Point,
                        this.K.position);
                    if (newDistance < minDistance)
                    {
                        //it is, so mark the ship as a possible beam collision
                        //victim
                        temp = foe;
                        minDistance = newDistance;
                        collisionPoint = circlePoint.Point;
                    }
                }
            }
        }

        public void GetNearestEnemyTarget(Scene scene)
        {
            if (loading)
            {
                return;
            }

            List<Ship> shipList = null;
            if (ownerType == EntityType.PLAYER_TYPE)
            {
                shipList = scene.EnemyShips;

            }
            else
            {
                shipList = scene.FriendlyShips;
            }
            Ship node = null;
            float distance = 1000000000.0f;
            Vector2 helper;
            float d, angle;

            //check the squared distance of each entity in the ship list
            foreach (Ship target in shipList)
            {
                helper = (target.K.position - K.position);
                d = helper.LengthSquared();
                if (!target.Removable && d < distance)
                {
                    //first search for the closest target within the
                    //missile'd angle
                    angle = (float)AngleHelper.GetAngle(helper);
                    // With the threshold at PI, any ship counts unless the angle is exactly
                    // opposite, so this picks the nearest live target in nearly every direction.
                    if (AngleHelper.AngularDistance(K.orientation,
                        angle) < (Math.PI))
                    {
                        distance = d;
                        node = target;
                    }
                }
            }
            if ((scene.NetworkSession != null && scene.LocalGameData.FriendlyFire))
            {
                if (netType == NetworkEntityType.PlayerType)
                {
                    lock (scene.NetworkShips.SyncObject)
                    {
                    foreach (KeyValuePair<int, Ship> pair in
                        scene.NetworkShips.playerShips)
                    {
                        Ship target = pair.Value;
                        if (target != scene.Player.Ship)
                        {
                            helper = (target.K.position - K.position);
                            d = helper.LengthSquared();
                            if (!target.Removable && d < distance)
                            {
                                //first search for the closest target within the
                                //missile'd angle
                                angle = (float)AngleHelper.GetAngle(helper);
                                if (AngleHelper.AngularDistance(K.orientation,
                                    angle) < (Math.PI))
                                {
                                    distance = d;
                                    node = target;
                                }
                            }
                        }
                    }
                    }
                }

                if (netType == NetworkEntityType.RemotePlayerType)
                {
                    Ship target = scene.Player.Ship;
                    helper = (target.K.position - K.position);
                    d = helper.LengthSquared();
                    if (!target.Removable && d < distance)
                    {
                        //first search for the closest target within the
                        //missile'd angle
                        angle = (float)AngleHelper.GetAngle(helper);
                        if (AngleHelper.AngularDistance(K.orientation,
                            angle) < (Math.PI))
                        {
                            distance = d;
                            node = target;
                        }
                    }
                }
            }

            // When nothing qualifies the previous target is kept.
            if (node != null)
            {
                targetShip = node;
            }
            // Every search sets the steering angular value to 0.45.
            CurrentSteering.angular = 0.45f;
        }



        //Draw:  takes a pointer to a spritebatch, node draws itself, in addition
        //to using spritebatch to begin/end any draw operations

        public override void Draw(SpriteBatch spriteBatch, Vector2 camPos)
        {
            if (loading)
            {
                return;
            }
            if (attributes.ProjectileType == ProjectileType.NULL_TYPE)
            {
                return;
            }
            if (attributes.ProjectileType != ProjectileType.Beam)
            {

                base.Draw(spriteBatch, camPos);

                if (sprite != null && attributes.Name.Contains("Fire") && lifeTime > 100)
                {
                    // Flames are drawn only within 690 screen units of the camera plus half the
                    // sprite's scaled width, worked back into world units by dividing by zoom.
                    float dim = (690.0f + sprite.Width * scale * 0.5f * Scene.camera.zoom) / Scene.camera.zoom;
                    if (Vector2.DistanceSquared(K.position, camPos) < dim * dim)
                    {
                        // Two copies offset each way by randomFlameVector widen the flame around
                        // its true centre.
                        spriteBatch.Draw(sprite, K.position - camPos + randomFlameVector,
                            null, color, K.orientation, origin, scale, SpriteEffects.None, layerDepth);
                        spriteBatch.Draw(sprite, K.position - camPos - randomFlameVector,
                            null, color, K.orientation, origin, scale, SpriteEffects.None, layerDepth);
                    }
                }
            }
            else
            {
                float xScale = scale / Scene.camera.zoom * 0.11f;
                if (sprite != null && lifeTime > 0)
                {
                    // The source rectangle width is the beam length divided by the draw scale, so
                    // after scaling the texture spans exactly BeamLength.
                    spriteBatch.Draw(sprite, K.position - camPos,
                        new Rectangle(0, 0,
                        (int)(BeamLength / (xScale)),
                        sprite.Height), color,
                        K.orientation, new Vector2(0, origin.Y), xScale, SpriteEffects.None, layerDepth);

                    // The impact sprite is drawn only when something shortened the beam below its
                    // sentinel.
                    if (BeamLength < Constants.BeamLength)
                    {
                        Texture2D beamHitTexture = Attributes.FileName.Contains("Enemy") ?
                            AbaddonContent.beamDamageEnemy : AbaddonContent.beamDamage;

                        float scaleYBeamHit = xScale +
                            0.5f +
                            (float)Math.Sin(lifeTime / 30.0f) / 2.0f;
                        Vector2 beamHitDrawPos = -camPos + K.position + AngleHelper.ToVector(K.orientation) * BeamLength;
                        spriteBatch.Draw(beamHitTexture, beamHitDrawPos,
                             null, Color.White,
                             0.0f, new Vector2(beamHitTexture.Width, beamHitTexture.Height) / 2.0f,
                             scaleYBeamHit, SpriteEffects.None, 0.95f);
                    }
                }

            }
        }

        //DrawGlow:  takes a pointer to a spritebatch, and draws it's glow, if greater than zero

        public override void DrawGlow(SpriteBatch spriteBatch, Vector2 camPos)
        {
            if (loading)
            {
                return;
            }
            //BEAMS AND MISSLES
            if (attributes.ProjectileType != ProjectileType.NULL_TYPE)
            {
                // Projectiles without glow also take the beam-style branch, which draws a
                // stretched sprite with a transparent filter colour.
                if (attributes.ProjectileType != ProjectileType.Beam && glowAmount > 0.0f)
                {
                    base.DrawGlow(spriteBatch, camPos);
                }
                else //otherwise draw the beam-style glow, height shifted
                {
                    Color colorFilt = new Color(glowAmount, glowAmount, glowAmount, glowAmount);
                    float xScale = scale / Scene.camera.zoom * 0.11f;
                    if (sprite != null && lifeTime > 0)
                    {
                        spriteBatch.Draw(sprite, K.position - camPos,
                            new Rectangle(0, 0,
                            (int)(BeamLength / (xScale)),
                            sprite.Height), colorFilt,
                            K.orientation, new Vector2(0, origin.Y), xScale, SpriteEffects.None, layerDepth);
                    }
                }
            }
        }
        #endregion
    }

}
