/*
 * Runs the AI for one enemy ship, once per frame. Update finds the nearest eligible friendly ship.
 * It then lets the formation leader choose an attack or regroup target, which is handed to the
 * squadron through the formation. Next it runs the scene FSM that matches the ship's size and
 * target type, executes any queued behaviors, and decides whether the fixed guns and turrets fire.
 * ChangeTarget resets the state machine only when the ship or target type actually changes. The
 * sync methods send the current target and half-precision kinematics to remote gamers, and on
 * receipt they adopt that target and nudge or teleport the ship. Ship must be set before
 * Initialize, and Initialize must run before Update, because both use the ship and the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using SharedContent;

namespace FunGame
{
    /// <summary>
    /// A class representing an AI controlled enemy
    /// </summary>
    /// 
    public class Enemy
    {
        /// <summary>
        /// Upper bound on predictTime in GetPursueEntity, so the aim offset is never more than the
        /// target's velocity times this value.
        /// </summary>
        public const float maxGunPrediction = 80.0f;
        /// <summary>
        /// A Small ship whose name contains this text skips both fighter FSMs and uses the
        /// capital-ship attack FSM instead. Update and InitializeCurrentState both apply this test,
        /// so they pick the same FSM.
        /// </summary>
        private const string fighterName = "SeekerFighter";
        /// <summary>
        /// Milliseconds. Update advances CurrentMiniStateTime only while it is at or below this
        /// limit.
        /// </summary>
        public const int MiniStateChangeTime = 1500;
        private Ship ship;
        private Ship nearestPlayerEnemy;
        /// <summary>
        /// Its Ship and TargetType select which FSM runs. ChangeTarget changes this object in place
        /// instead of replacing it.
        /// </summary>
        public Target CurrentTarget = new Target();
        public Target TempTarget = new Target();
        private Formation formation;
        /// <summary>
        /// Behaviors executed after the FSM update in the station, attack and formation branches.
        /// Initialize clears them and the Move branch never runs them.
        /// </summary>
        private List<Behavior> actions = new List<Behavior>();
        private Scene scene;
        private GOB gob = new GOB();
        private Conditions Conditions = new Conditions();
        private TurretGOB turretGOB = new TurretGOB();
        private State currentState;
        private bool isTargeted;
        private bool isRemovable;
        private bool hasArrived;

        public bool NewEscort { get; set; }
        public bool HoldFire { get; set; }
        private bool energyDepleted;
        /// <summary>
        /// A single reused entity that GetPursueEntity overwrites on every call, so a returned
        /// result is only valid until the next call.
        /// </summary>
        private Entity pursueEntity = new Entity();
        private bool hasReturned = true;
        /// <summary>
        /// The leader's armor from its previous Update. A drop below it means the leader was hit
        /// since the last frame, which triggers an attack order even when the target is out of
        /// range.
        /// </summary>
        private float previousArmor;

        public MiniState MiniState;
        /// <summary>
        /// Starts one past the limit, so the mini-state timer stays idle until something sets it
        /// back to MiniStateChangeTime or lower.
        /// </summary>
        public int CurrentMiniStateTime = MiniStateChangeTime+1;


        public List<Behavior> Actions
        {
            get { return actions; }
            set { actions = value; }
        }

        public State CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }

        public Formation Formation
        {
            get { return formation; }
            set { formation = value; }
        }

        public Entity PursueEntity
        {
            get { return pursueEntity; }
            set { pursueEntity = value; }
        }

 
        public Ship Ship
        {
            get { return ship; }
            set { ship = value; }
        }

        public Ship NearestPlayer
        {
            // The guard tests this enemy's own ship, not the stored value. The returned ship is
            // whatever FindNearestGoodGuy found during this member's latest Update, and it may be
            // the player base ship.
            get 
            {
                if (ship == null)
                    {
                        Console.WriteLine("Attempting to obtain null player ship from Enemy");
                        throw new ArgumentException("Attempting to obtain null player ship from Enemy");
                    }
                        
              
                return nearestPlayerEnemy; }
            set { nearestPlayerEnemy = value; }
        }

        public bool Removable
        {
            get { return isRemovable; }
            set { isRemovable = value; }
        }

        public bool Targeted
        {
            get { return isTargeted; }
            set { isTargeted = value; }
        }

        public bool Arrived
        {
            get { return hasArrived; }
            set { hasArrived = value; }
        }

        public bool IsLeader
        {
            // Compares references, so it is true only when the formation's Leader is this exact
            // Enemy instance.
            get { return formation.Leader == this; }
        }

        public bool Returned
        {
            get { return hasReturned; }
            set { hasReturned = value; }
        }




        public Enemy()
        {
            // Preallocates room for five behaviors, so a typical list grows without reallocating.
            actions.Capacity = 5;
        }

        /// <summary>
        /// Initializes a pooled enemy for use in the given scene.
        /// </summary>
        /// <param name="_scene"></param>
        public void Initialize(Scene _scene)
        {
            // Resets per-use flags so that a pooled instance starts fresh. The timer is parked
            // above the limit and the mini-state returns to AttackingNearest.
            scene = _scene;
            TempTarget = new Target();
            isTargeted = false;
            isRemovable = false;
            hasArrived = false;
            energyDepleted = false;
            hasReturned = true;
            NewEscort = false;
            HoldFire = false;
            CurrentMiniStateTime = MiniStateChangeTime+1;
            MiniState = MiniState.AttackingNearest;
            actions.Clear();

            // Gives each pooled ship a slightly different draw depth just above 0.5, so
            // overlapping enemies sort the same way every frame. For example, PoolID 3 gives
            // 0.500003.
            ship.LayerDepth = 0.5f + (ship.PoolID * 0.000001f);
        }

        /// <summary>
        /// Updates the enemy AI.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {

            // Frame time is truncated to whole milliseconds before it is added to the mini-state
            // timer.
            int elapsedMilliseconds = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Recomputed every frame before anything else. Other leaders read this value through
            // NearestPlayer when they scan their squadrons.
            nearestPlayerEnemy = FindNearestGoodGuy();

            if (CurrentMiniStateTime <= MiniStateChangeTime )
            { 
                CurrentMiniStateTime += elapsedMilliseconds;
            }



            // Null only when no friendly ship qualifies and the player base ship is also null,
            // because FindNearestGoodGuy falls back to the base.
            if (nearestPlayerEnemy == null)
                return;

            // Promotion rule. When the leader has a smaller SizeType than this ship, or the leader
            // is being removed, this enemy inherits the leader's target, leaves the Squadron list
            // and becomes leader. Members that run afterwards in the same frame compare themselves
            // against the new leader.
            if (formation.Leader.Ship.Attributes.SizeType < ship.Attributes.SizeType ||
                    formation.Leader.Removable == true)
            {
                ChangeTarget(formation.Leader.CurrentTarget.Ship, formation.Leader.CurrentTarget.TargetType);
                formation.Squadron.Remove(this);
                formation.Leader = this;
            }
            // If ship is leader
            if (formation.Leader == this)
            {
                Ship enemyTargetShip = null;
                Ship nearestMemberShip = null;
                float chosenPlayerDistance = 1e10f;
                float chosenEnemyShipDistance = 1e10f;
                Microsoft.Xna.Framework.Vector2 dist = Vector2.Zero;
                Ship checkEnemyTargetShip = null;
                float distMagnitude = 0;
                // Picks the attack target: the nearest non-removable NearestPlayer among all
                // squadron members. Each member is measured to its own nearest ship, minus that
                // ship's collision radius.
                foreach (Enemy member in formation.Squadron)
                {
                    checkEnemyTargetShip = member.NearestPlayer;
                    if (checkEnemyTargetShip != null)
                    {
                        dist = member.Ship.K.position - checkEnemyTargetShip.K.position;
                        distMagnitude = dist.Length() - checkEnemyTargetShip.Attributes.CollisionRadius;
                        if (!checkEnemyTargetShip.Removable && distMagnitude < chosenPlayerDistance)
                        {
                            chosenPlayerDistance = distMagnitude;
                            enemyTargetShip = checkEnemyTargetShip;
                        }
                    }
                }
                // Finds the squadron member nearest to the leader. The leader excludes itself by
                // comparing ships.
                foreach (Enemy checkEnemyShip in formation.Squadron)
                {
                    dist = Ship.K.position - checkEnemyShip.Ship.K.position;
                    distMagnitude = dist.Length();
                    if (!checkEnemyShip.Removable && distMagnitude < chosenEnemyShipDistance & checkEnemyShip.Ship != ship)
                    {
                        chosenEnemyShipDistance = distMagnitude;
                        nearestMemberShip = checkEnemyShip.Ship;
                    }
                }

                // Only the first turret and the first fixed gun count. The longer of their ranges
                // is used, capped at 5000, and a ship with neither gets 0.
                float myturretrange2 = ship.Turrets.Count > 0 ? ship.Turrets[0].Attributes.TargetRange : 0;
                float myfixedrange2 = ship.FixedGuns.Count > 0 ? ship.FixedGuns[0].Attributes.TargetRange : 0;
                float longestRange2 = Math.Min(Math.Max(myturretrange2, myfixedrange2), 5000);
                if (enemyTargetShip != null)
                {
                    // An attack order goes out only when the chosen target is within that target's
                    // own Range(), or the leader lost armor since last frame. Even then it waits
                    // until formation.AreShipsReturned() is true.
                    if (chosenPlayerDistance < enemyTargetShip.Range() || ship.Armor < previousArmor)
                    {
                        if (formation.AreShipsReturned())
                        {
                            Target targetPlayer = new Target();
                            targetPlayer.Ship = enemyTargetShip;
                            targetPlayer.TargetType = TargetType.Attack;
                            GiveOrders(targetPlayer);
                        }
                    }
                }
                // Stored after the comparison, so the next frame detects damage taken between the
                // two updates.
                previousArmor = ship.Armor;

                // Regroup order: the leader tells the squadron to form on it when the nearest
                // member is farther than twice longestRange2, or its armor is under a quarter of
                // max. For example, a range of 1200 triggers this for a member more than 2400
                // away. With no weapons the range is 0, so any other member at a positive distance
                // triggers it. It is issued after any attack order in the same frame.
                if ((nearestMemberShip != null && chosenEnemyShipDistance > longestRange2 * 2) || ship.Armor < ship.MaxArmor / 4f)
                {
                    Target targetPlayer = new Target();
                    targetPlayer.Ship = ship;
                    targetPlayer.TargetType = TargetType.Formation;
                    GiveOrders(targetPlayer);
                }
            }

            // Retargets when there is no target, or the target is removable or cloaked. A follower
            // forms on a live leader. If the leader is removable, the follower makes itself leader
            // and attacks its nearest ship. A leader attacks its nearest ship.
            if (CurrentTarget.Ship == null || (CurrentTarget.Ship != null && (CurrentTarget.Ship.Removable || CurrentTarget.Ship.Cloaked)))
            {
                if (formation.Leader != this)
                {
                    if (formation.Leader.Removable == false)
                    {
                        ChangeTarget(formation.Leader.Ship, TargetType.Formation);
                    }
                    else
                    {
                        formation.Leader = this;
                        ChangeTarget(nearestPlayerEnemy, TargetType.Attack);
                    }
                }
                else
                    ChangeTarget(nearestPlayerEnemy, TargetType.Attack);
            }
            if (CurrentTarget.Ship == null)
                return;

            // Stations always use StationFSM whatever their TargetType. The branches below mirror
            // InitializeCurrentState, so the running state belongs to the FSM being updated.
            if (ship.Attributes.SizeType == ShipSizeType.Station)
            {
                scene.StationFSM.Update(this, scene);
                foreach (var a in actions)
                    a.ExecuteBehavior(this);
            }
            else if (CurrentTarget.TargetType == TargetType.Attack)
            {
                if (ship.Attributes.SizeType == ShipSizeType.Small && !ship.Attributes.Name.Contains(fighterName))
                {
                    if (ship.FixedGuns[0].Attributes.ProjectileType == ProjectileType.ShockWave)
                    {
                        scene.FighterShipShockwaveAttackFSM.Update(this, scene);
                    }
                    else
                    {
                        scene.FighterShipAttackFSM.Update(this, scene);
                    }
                }
                else
                {
                    scene.CapitalShipAttackFSM.Update(this, scene);
                }
                foreach (var a in actions)
                    a.ExecuteBehavior(this);
            }
            else if (CurrentTarget.TargetType == TargetType.Move)
            {
                // Move targets use no FSM. Ships weighing 200000 or more take the transport
                // arrival path, and queued behaviors are not executed in this branch.
                EnemyActions enemyActions = new EnemyActions();
                if (ship.Attributes.Weight >= 200000)
                {
                    enemyActions.TransportArriveToCurrentTarget(this, scene);
                }
                else
                {
                    enemyActions.ArriveToCurrentTarget(this);
                }
            }
            else
            if (CurrentTarget.TargetType == TargetType.Formation)
            {
                scene.FormationFSM.Update(this, scene);
                foreach (var a in actions)
                    a.ExecuteBehavior(this);
            }

            // A removed ship marks this enemy removable and takes it out of the squadron, but the
            // rest of this update still runs.
            if (ship.Removable)
            {
                isRemovable = true;
                formation.Squadron.Remove(this);
            }
            // Set ship to be targeted or not
            if (ship == scene.Player.CurrentTarget)
                ship.Targeted = true;
            else
                ship.Targeted = false;

            // Clears beam firing flags and the ship-level firing flags. Weapons fire this frame
            // only if the two handlers below set them again.
            UpdateBeamWeapons();
            // Shoot
            if (ship.Energy < ship.MaxEnergy * 0.25f)
                energyDepleted = true;

            if (energyDepleted && ship.Energy > ship.MaxEnergy * 0.75f)
                energyDepleted = false;

            // A depleted ship still fires while its shields are below 25 times their recharge
            // rate. No ship fires while warping or holding fire.
            if (!energyDepleted || ship.Shields < ship.ShieldRechargeRate * 25)
            {
                if (!ship.IsWarping && HoldFire == false)
                {
                    HandleTurretFiring();
                    HandleShooting();
                }
            }
        }


        /// <summary>
        /// Updates beam weapons to ensure looping sound handling
        /// </summary>
        public void UpdateBeamWeapons()
        {
            // Uses the NumGuns and NumTurrets attribute counts as loop bounds, so FixedGuns and
            // Turrets must hold at least that many weapons.
            ship.FixedGunsFiring = false;
            for (int i = 0; i < ship.Attributes.NumGuns; i++)
            {
                if (ship.FixedGuns[i].Attributes.ProjectileType == ProjectileType.Beam)
                    ship.FixedGuns[i].IsFiring = false;
            }

            ship.TurretsFiring = false;
            for (int i = 0; i < ship.Attributes.NumTurrets; i++)
            {
                Weapon gun = ship.Turrets[i];
                if (gun.Attributes.ProjectileType == ProjectileType.Beam)
                    gun.IsFiring = false;
            }
        }

        /// <summary>
        /// Handles shooting logic. This could be pushed to the GOB.
        /// </summary>
        /// 

        public void HandleShooting()
        {
            // Every fixed gun aims with FixedGuns[0]'s range, speed and acceleration.
            if (ship.Attributes.NumGuns < 1)
                return;

            // An enemy that has arrived never fires its fixed guns.
            if (Arrived == true)
                return;

            List<Ship> FriendlyShips = scene.FriendlyShips;
            
            //The way this loop was formed it has an exception chance at end of loop and in the if if you are at the end of list
            for (int i = 0; i < FriendlyShips.Count; i++)
            {
                if(i >= FriendlyShips.Count)
                    return;

                // Each eligible friendly ship is checked. The loop does not stop at the first hit,
                // so later ships in range only set the same flags again.
                Ship tShip = FriendlyShips[i];

                if(!tShip.Cloaked && !tShip.Removable)
                {
                    float distance = Vector2.Distance(tShip.K.position, ship.K.position);

                    //Only shoot if target is within range
                    if (distance < (ship.FixedGuns[0].Attributes.TargetRange + tShip.Attributes.CollisionRadius + ship.Attributes.CollisionRadius))
                    {
                        float projectileAccel = ship.FixedGuns[0].Attributes.ProjectileAccel;
                        float arrivingSpeed = 0.0f;
                        if (projectileAccel > 0)
                        {
                            // Adds half the speed gained while covering the distance, using flight
                            // time sqrt(2d/a). For example, a = 200 and d = 400 give a time of 2
                            // and a gain of 400, so arrivingSpeed is 200.
                            arrivingSpeed = 0.5f * projectileAccel * (float)Math.Sqrt(2.0f * distance / projectileAccel);
                        }
                        
                        // Leads the target using relative velocity, so the shooter's own motion is
                        // subtracted.
                        Entity target = GetPursueEntity(tShip, ship.FixedGuns[0].Attributes.ProjectileSpeed + arrivingSpeed, true);
                        
                        //For opimization's sake we'll use low 0.1f precision for shot scanning.
                        if (Conditions.IsFacingTarget(ship, target, 0.1f) || ship.FixedGuns[0].Attributes.ProjectileType == ProjectileType.ShockWave)
                        {
                            // When any target qualifies, all fixed guns fire together.
                            foreach (Weapon weapon in ship.FixedGuns)
                            {
                                weapon.IsFiring = true;
                            }
                            ship.FixedGunsFiring = true;
                        }  
                    }
                }

            }
        }

        /// <summary>
        /// Handles turret shooting logic. This could be pushed to the GOB.
        /// </summary>
        /// 
        public void HandleTurretFiring()
        {
            // Cleared first, so the flag is true only if some turret acquires a target this frame.
            ship.TurretsFiring = false;
            if (Arrived == true)
                return;

            for (int i = 0; i < ship.Attributes.NumTurrets; i++)
            {
                Weapon weapon = ship.Turrets[i];


                //To ensure beam turrets don't fire ever
                if (weapon.Attributes.ProjectileType == ProjectileType.Beam)
                    weapon.BeamCoolDownTime = 1000;

                // ExtraLarge and larger ships with at least a quarter of their armor choose
                // targets with UpdateEnemyCarrier. Smaller or badly damaged ships use UpdateEnemy.
                if ((int)ship.Attributes.SizeType < (int)ShipSizeType.ExtraLarge || ship.Armor < ship.MaxArmor * 0.25)
                    weapon.AITarget = turretGOB.UpdateEnemy(weapon, scene);
                else
                    weapon.AITarget = turretGOB.UpdateEnemyCarrier(weapon, scene);

                if (weapon.AITarget != null)
                {
                    // The distance for the speed correction is measured from the turret, while
                    // GetPursueEntity measures its lead distance from the ship.
                    Vector2 distanceVector = weapon.AITarget.K.position - weapon.K.position;
                    float distance = distanceVector.Length();

                    // Fairly "safe" version of recoiled projectile speed.
                    float turretProjectileAccel = ship.Turrets[i].Attributes.ProjectileAccel;
                    float turretArrivingSpeed = 0.0f;
                    if (turretProjectileAccel > 0)
                    {
                        turretArrivingSpeed = 0.5f * turretProjectileAccel * (float)Math.Sqrt(2.0f * distance / turretProjectileAccel);
                    }
                    float turretShotSpeed = weapon.Attributes.ProjectileSpeed + turretArrivingSpeed;

                    Entity pursueTarget = GetPursueEntity(weapon.AITarget, turretShotSpeed, true);
                    // The turret snaps straight to the predicted aim point; no turn rate is
                    // applied here.
                    weapon.K.orientation = (float)AngleHelper.GetAngle(pursueTarget.K.position - weapon.K.position);
                    weapon.IsFiring = true;
                    ship.TurretsFiring = true;
                }
            }
        }

        /// <summary>
        /// Changes the current target and, if it changed, resets the current state.
        /// </summary>
        /// <param name="ship"></param>
        /// <param name="targetType"></param>
        public void ChangeTarget(Ship ship, TargetType targetType)
        {
            // Only a new ship or a new type resets the state. Repeating the same target, such as
            // the regroup order a leader can issue every frame, keeps the running state.
            bool didTargetTypeChange = true;
            //temporary fix to stop changetarget calling initialize currentstate which prevents leavecollision state from ever finishing thanks to teleporting this refresh of moving to formation not needed
            if (ship == CurrentTarget.Ship && targetType == CurrentTarget.TargetType)
                didTargetTypeChange = false;

            // Written before InitializeCurrentState, though that method reads only targetType and
            // the ship size.
            CurrentTarget.Ship = ship;
            CurrentTarget.TargetType = targetType;

            if (didTargetTypeChange)
                InitializeCurrentState(targetType);
        }


        /// <summary>
        /// Sets the current state to the initial state of the matching FSM.
        /// </summary>
        /// <param name="targetType"></param>
        private void InitializeCurrentState(TargetType targetType)
        {
            // Mirrors the FSM choice in Update. For a Move target currentState is left unchanged,
            // because Update drives movement without an FSM.
            if (ship.Attributes.SizeType == ShipSizeType.Station)
                currentState = scene.StationFSM.InitialState;
            else if (targetType == TargetType.Formation)
                currentState = scene.FormationFSM.InitialState;
            else if (targetType == TargetType.Attack)
            {
                if (ship.Attributes.SizeType == ShipSizeType.Small && !ship.Attributes.Name.Contains(fighterName))
                {
                    if (ship.FixedGuns[0].Attributes.ProjectileType == ProjectileType.ShockWave)
                    {
                        currentState = scene.FighterShipShockwaveAttackFSM.InitialState;
                    }
                    else
                    {
                        currentState = scene.FighterShipAttackFSM.InitialState;
                    }
                }
                else currentState = scene.CapitalShipAttackFSM.InitialState;
            }
        }

        /// <summary>
        /// Finds the closest (Friendly) ship to the enemy that is not being removed. 
        /// Note: We should split off a GoodEndGuyGOB class once other ai's are created.
        /// </summary>
        /// <returns></returns>
        public Ship FindNearestGoodGuy()
        {
            // Starts from the player base ship, so the base is returned when no friendly ship
            // qualifies.
            float smallestDist = 1e10f;
            Ship closestShip = scene.PlayerBase.Ship;
            Vector2 enemeyPosition = ship.K.position;
            Ship collidingShip = null;
            Vector2 distance = Vector2.Zero;

            for (int i = 0; i < scene.FriendlyShips.Count; i++)
            {
                if(i >= scene.FriendlyShips.Count)
                    break;

                collidingShip = scene.FriendlyShips[i];
                distance = enemeyPosition - collidingShip.K.position;
                float distLength = distance.LengthSquared();
                
                // Squared distance minus squared radius. For example, a distance of 100 and a
                // radius of 50 give 7500. This ranks ships for comparison only and is not a true
                // edge distance.
                distLength = distLength - (collidingShip.Attributes.CollisionRadius * collidingShip.Attributes.CollisionRadius);

                // Removable and cloaked ships are never chosen.
                if (!collidingShip.Removable && !collidingShip.Cloaked && distLength < smallestDist)
                {
                    smallestDist = distLength;
                    closestShip = collidingShip;
                }
            }
            return closestShip;
        }

        /// <summary>
        /// Pursues a target with a certain bullet speed.
        /// Note: This could be moved to the GOB.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="predictSpeed"></param>
        /// <param name="useRelativeSpeed"></param>
        /// <returns></returns>
        public Entity GetPursueEntity(Entity target, float predictSpeed, bool useRelativeSpeed)
        {
            // Distance is measured from this enemy's ship, including when a turret calls this
            // method.
            Vector2 distance = target.K.position - ship.K.position;
            float magnitude = distance.Length();
            
            // The shared pursue entity is overwritten here, before any early return.
            pursueEntity.K.position = target.K.position;
            // Zero speed returns the target's current position and avoids dividing by zero.
            if (predictSpeed == 0)
            {
                return pursueEntity;
            }
            
            // Time for a shot to cover the distance, capped below. For example, a distance of 1000
            // at speed 50 gives 20. A target moving at (10,0) relative to the shooter is then led
            // by 200 on x.
            float predictTime = magnitude / predictSpeed;

            // Prediction times above 80 seconds basically do nothing.
            // Obviously it's not visible in game what's the max prediction of
            // the gunner but 80 seconds certainly looks to be, too.
            if (predictTime > maxGunPrediction)
            {
                predictTime = maxGunPrediction;
            }

            Vector2 distV = target.K.velocity;
            if (useRelativeSpeed)
            {
                // Relative mode subtracts the shooter's velocity, which suits projectiles that
                // inherit the ship's motion.
                distV -= ship.K.velocity;
            }
            pursueEntity.K.position += distV * predictTime;
            return pursueEntity;
        }

        public void GiveOrders(Target target)
        {
            // Forwards to the formation, which passes orders on to members. Members take them
            // through RecieveOrders.
            formation.GiveOrders(target);
        }

        public void RecieveOrders(Target target)
        {
            // Routes through ChangeTarget, so an order that repeats the current target keeps the
            // running state.
            ChangeTarget(target.Ship, target.TargetType);
        }

        public void WriteEnemySyncPacket(PacketWriter packetWriter, NetworkSession networkSession)
        {
            // The first local gamer sends one complete packet to each remote gamer.
            LocalNetworkGamer gamer = networkSession.LocalGamers[0];
            foreach (NetworkGamer remoteGamer in networkSession.RemoteGamers)
            {
                //Write Message Header so the reading player knows how to process this message
                packetWriter.Write((byte)PacketType.EnemySyncPacket);

                //Write IDs for Enemy ship 
                packetWriter.Write((byte)ship.NetworkID);

                //Write Target details for Enemy ship 
                packetWriter.Write((byte)CurrentTarget.TargetType);
                // CurrentTarget.Ship must be non-null here. Its ID is sent as the PoolID for
                // players and as the NetworkID otherwise.
                packetWriter.Write((byte)CurrentTarget.Ship.NetType);

                if (CurrentTarget.Ship.NetType == NetworkEntityType.PlayerType)
                    packetWriter.Write((byte)CurrentTarget.Ship.PoolID);
                else
                    packetWriter.Write((byte)CurrentTarget.Ship.NetworkID);
                

                //Write Kinematics for Enemy ship 
                HalfVector2 velHalfV = new HalfVector2(Ship.K.velocity);
                // Both are packed as half-precision pairs. Away from the origin precision is
                // coarse; around 5000 the step between values is 4.
                HalfVector2 posHalfV = new HalfVector2(Ship.K.position);
                packetWriter.Write(velHalfV.PackedValue);
                packetWriter.Write(posHalfV.PackedValue);

                // Field order: packet type, ship ID, target type, target net type, target ID,
                // velocity, position. IDs are cast to byte, so only values 0 to 255 are sent
                // intact.
                gamer.SendData(packetWriter, SendDataOptions.None, remoteGamer);
            }
        }

        public void ReadEnemySyncPacket(PacketReader packetReader)
        {

            //Read Target details for Enemy ship
            TargetType newTargetType = (TargetType)packetReader.ReadByte();
            // Reading starts at the target type, so the packet type and ship ID written first must
            // already be consumed. The remaining fields follow the writer's order.
            NetworkEntityType netType = (NetworkEntityType)packetReader.ReadByte();
            int netID = (int)packetReader.ReadByte();

            //Read Kinematics for Enemy ship            
            HalfVector2 receivedShipVelocity = new HalfVector2();
            HalfVector2 receivedShipPositon = new HalfVector2();
            receivedShipVelocity.PackedValue = packetReader.ReadUInt32();
            receivedShipPositon.PackedValue = packetReader.ReadUInt32();
            Vector2 newShipVelocity = receivedShipVelocity.ToVector2();
            Vector2 theirPosition = receivedShipPositon.ToVector2();

            Ship target = null;
            //On the other side, currentTarget is NetID while receiving on this side is Ship pool ID or netID or netID of NPC!!
            //This is done to avoid ID conflicts as pool id and network types are on different pools.
            if (netType == NetworkEntityType.PlayerBaseType || netType == NetworkEntityType.EnemyType)
            {
                // PlayerBase and Enemy types are looked up as NPC ships. Other non-player types
                // are looked up as player ships. PlayerType goes through scene.GetShip, and any
                // exception there leaves target null.
                if ((scene.NetworkShips).DoesNPCShipExist(netID))
                    target = scene.NetworkShips.GetNPCShip(netID);
            }
            else if (netType != NetworkEntityType.PlayerType)
            {
                if (scene.NetworkShips.DoesPlayerShipExist(netID))
                    target = scene.NetworkShips.GetPlayerShip(netID);
            }
            else
            {
                try
                {
                    target = scene.GetShip(netID);
                }
                catch { }
            }

            // Only a live target is adopted. When it differs from the current target, the remote
            // velocity replaces the local one before ChangeTarget.
            if (target != null && !target.Removable)
            {
                //If we are switching targets, then we clear out our momentum
                //so that the enemy doesn't continue in a strange direction
                if (CurrentTarget.Ship != null && target != CurrentTarget.Ship)
                {
                    ship.K.velocity = newShipVelocity;
                }
                ChangeTarget(target, newTargetType);
            }

            // Velocity is corrected only when the direction differs by more than the threshold
            // angle and the speed differs by more than 0.1.
            float angleToInheritedVelocity = (float)AngleHelper.GetAngle(newShipVelocity);
            float angleToShipVelocity = (float)AngleHelper.GetAngle(ship.K.velocity);
            //Adjust the velocity of the ship.  This doesn't always yield great results
            //but actually seems to work since the enemy is running on its own logic
            if (AngleHelper.AngularDistance(angleToInheritedVelocity, angleToShipVelocity) > 0.02454369260617026 && Math.Abs(newShipVelocity.Length() - ship.K.velocity.Length()) > 0.1)
                ship.K.velocity = newShipVelocity;
            float MIN_DISTANCE = ((200.0f));
            // Parsed as (both positions off screen) OR (zoom below 0.01). Visible ships are
            // therefore never teleported unless the camera is zoomed far out.
            if (!theirPosition.Onscreen() && !ship.K.position.Onscreen() || (Scene.camera.zoom < 0.01))
            {
                // Second they are offscreen, then we'll go ahead and teleport.
                if (Vector2.Distance(theirPosition, ship.K.position) > MIN_DISTANCE)
                {
                    // Position and velocity snap to the remote values only when the two positions
                    // are more than MIN_DISTANCE apart.
                    ship.K.position = theirPosition;
                    ship.K.velocity = newShipVelocity;
                }
            }
        }
    }
}
