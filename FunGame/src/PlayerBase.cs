/*
 * Drives the player's large escort ship, which its messages call Abaddon. Each frame it either
 * plays a destruction sequence once the ship is removed, or steers toward the current target,
 * picks and aims turret targets, and raises armor warnings. The ship and a current target must be
 * assigned before Update gets past its destruction checks, because the later steps use both
 * directly. Within Update, turret targets are chosen first, beam weapons are then switched off,
 * and HandleTurretFiring re-enables only turrets that have a target. WriteBaseSyncPacket and
 * ReadBaseSyncPacket carry target, motion, arrival, destruction and armor state between networked
 * players and must keep the same field order.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace FunGame
{
    public class PlayerBase
    {
        public bool NeedsRepaired { get { return needsRepairs; } set { needsRepairs = value; } }
        /// <summary>
        /// Setting this true also clears NeedsRepaired; setting it false leaves NeedsRepaired
        /// unchanged.
        /// </summary>
        public bool HasBeenRepaired { get { return hasBeenRepaired; } set { if (value) { needsRepairs = false; } hasBeenRepaired = value; } }
        /// <summary>
        /// Set only by the Story-mode arrival branch of ArriveToCurrentTarget.
        /// </summary>
        public bool HasArrived = false;
        public bool HasArrivedToFinalGate { get; set; }
        public bool HoldFire { get; set; }
        public bool CompletedWarpOut 
        {
            get
            {
                // True only after the final gate has been reached and the ship reports that its
                // warp-out has finished.
                return HasArrivedToFinalGate && ship.WarpedOut;
            }
        }
        public Ship Ship
        {
            get
            {
                // Logs the problem and then throws when no ship has been assigned; code inside the
                // class mostly uses the field directly and skips this check.
                if (ship == null)
                {
                    Console.WriteLine("Attempting to obtain null player ship from Player");
                    throw new System.ArgumentException("Attempting to obtain null player ship from Player");
                }

                return ship;
            }
            set
            {
                ship = value;
            }
        }
        public Target CurrentTarget { get { return currentTarget; } set { currentTarget = value; } }
        private Ship ship;
        private Scene scene;
        /// <summary>
        /// Chooses a target for each turret from the enemy ships every frame.
        /// </summary>
        private TurretGOB turretGob = new TurretGOB();

        private Target currentTarget;

        /// <summary>
        /// Armor at the end of the previous Update, so each warning threshold fires only on the
        /// frame armor drops across it.
        /// </summary>
        private float previousArmor;
        /// <summary>
        /// Seconds component of total game time from the previous frame, used to sound the
        /// low-armor alarm about once per second.
        /// </summary>
        private int lastSecond;
        public bool Destroyed = false;
        /// <summary>
        /// Seconds of explosion effects still to play after destruction.
        /// </summary>
        private double destroyTime = 2.0;
        private bool ambushCommunication = false;
        /// <summary>
        /// Set once the Story-mode ship halts within 22500 units of its target.
        /// </summary>
        private bool HasArrivedAtStation = false;
        private bool hasBeenRepaired = false;
        private bool needsRepairs = false;

        /// <summary>
        /// Tag byte written at the start of every base sync packet.
        /// </summary>
        private const byte BaseSyncPacketType = 23;

        public PlayerBase(Scene _scene)
        {
            scene = _scene;
        }

        public void BeginWarpOut()
        {
            // Uses the ship field directly, so a ship must already be assigned.
            ship.BeginWarpOut();
            HasArrivedToFinalGate = true;
        }


        public void Update(GameTime gameTime)
        {
            // Destruction is latched once, when the ship becomes removable before it has reached
            // the final gate, and the camera is pointed at the wreck.
            if (ship != null && ship.Removable && Destroyed == false && HasArrivedToFinalGate == false)
            {
                Destroyed = true;
                Scene.camera.SetView(this.Ship.K.position, .1f, 6, 400);
            }

            if (Destroyed == true && destroyTime >= 0)
            {
                // For about two seconds of game time, each frame has roughly a one-in-three chance
                // (roll above 0.66) of an explosion at a random offset of up to 1000 units in a
                // random direction, sized 200 to 1000.
                float roll = RandomMath.RandomBetween(0, 1);
                destroyTime -= gameTime.ElapsedGameTime.TotalSeconds;


                if (roll > .66f)
                {
                    Vector2 dir = RandomMath.RandomDirection();
                    float distance = RandomMath.RandomBetween(-1000, 1000);
                    float size = RandomMath.RandomBetween(200, 1000);
                    scene.AudioManager.PlaySound("ExplosionCrack", 2f, 0f, Scene.camera, ship.K.position);

                    scene.AddShipExplosion(ship.K.position + dir * distance, size, 0f, EntityType.PLAYER_TYPE, Color.White, size, true);
                }
            }

            if (Destroyed)
            {
                // Once destroyed, nothing below runs again, even after the explosion timer runs
                // out.
                return;
            }

            // The ship only moves when the target type is Move.
            if (currentTarget.Ship != null && currentTarget.TargetType == TargetType.Move)
            {
                ArriveToCurrentTarget();
            }





            for (int i = 0; i < ship.Attributes.NumTurrets; i++)
            {
                // Each turret's minimum target size is looked up from that turret's repair level,
                // so AbaddonTurretInfo must hold at least NumTurrets entries.
                ship.Turrets[i].AITarget = turretGob.UpdateFriendly(ship.Turrets[i], scene.EnemyShips, GameData.AbaddonTurretMinimumSizes[scene.LocalGameData.AbaddonTurretInfo[i].RepairLevel]);
            }

            // Beam flags are cleared every frame before HandleTurretFiring turns them back on, so
            // a beam keeps firing only while its turret has a target; with HoldFire set, beams
            // stay off.
            UpdateBeamWeapons();
            if (HoldFire == false)
                HandleTurretFiring();

            // Handle audio cues depending on armor
            float maxArmor = ship.MaxArmor;
            float armor = ship.Armor;
            // The seconds component changes once per second, so the alarm sounds about once a
            // second while armor is below 15% of maximum.
            if (gameTime.TotalGameTime.Seconds != lastSecond && armor < .15f * maxArmor)
            {
                scene.AudioManager.PlaySound("Alarm2", 0.7f);
            }
            lastSecond = gameTime.TotalGameTime.Seconds;


            // Each threshold (25%, 10%, 5%, 2%) triggers only when armor was strictly above it
            // last frame and is below it now; only the 25% crossing sets NeedsRepaired.
            if (armor < .25f * maxArmor && previousArmor > .25f * maxArmor)
            {
                NotificationSystem.AddNotification("Repair it for " + scene.Player.SurvivalRepairCost + ".", Vector2.Zero, Color.Red, false, false, scene.Time);
                NotificationSystem.AddNotification("Abaddon's hull is damaged!", Vector2.Zero, Color.Red, false, false, scene.Time);

                scene.AudioManager.PlaySound("Alarm");
                
                NeedsRepaired = true;
            }

            if (armor < .1f * maxArmor && previousArmor > .1f * maxArmor)
            {
                NotificationSystem.AddNotification("Repair it for " + scene.Player.SurvivalRepairCost + ".", Vector2.Zero, Color.Red, false, false, scene.Time);

                NotificationSystem.AddNotification("Abaddon's hull is buckling!", Vector2.Zero, Color.Red, false, false, scene.Time);


                scene.AudioManager.PlaySound("Alarm");

            }

            if (armor < .05f * maxArmor && previousArmor > .05f * maxArmor)
            {
                NotificationSystem.AddNotification("Repair it for " + scene.Player.SurvivalRepairCost + ".", Vector2.Zero, Color.Red, false, false, scene.Time);
                NotificationSystem.AddNotification("Abaddon's hull is failing!", Vector2.Zero, Color.Red, false, false, scene.Time);


                scene.AudioManager.PlaySound("Alarm");

            }

            if (armor < .02f * maxArmor && previousArmor > .02f * maxArmor)
            {
                NotificationSystem.AddNotification("Abaddon is about to explode!", Vector2.Zero, Color.Red, false, false, scene.Time);

                scene.AudioManager.PlaySound("Alarm");

            }

            // Recorded last so the next frame can detect threshold crossings.
            previousArmor = ship.Armor;
        }

        /// <summary>
        /// Switches off every beam-type fixed gun and turret; this class never turns fixed guns
        /// back on.
        /// </summary>
        public void UpdateBeamWeapons()
        {
            for (int i = 0; i < ship.Attributes.NumGuns; i++)
            {
                if (ship.FixedGuns[i].Attributes.ProjectileType == SharedContent.ProjectileType.Beam)
                {
                    ship.FixedGuns[i].IsFiring = false;
                }
            }
            for (int i = 0; i < ship.Attributes.NumTurrets; i++)
            {
                Weapon turret = ship.Turrets[i];
                if (turret.Attributes.ProjectileType == SharedContent.ProjectileType.Beam)
                {
                    turret.IsFiring = false;
                }
            }


        }

        private void HandleTurretFiring()
        {
            // Cleared each frame and set again only if at least one turret fires.
            ship.TurretsFiring = false;
            for (int i = 0; i < ship.Attributes.NumTurrets; i++)
            {

                Weapon weapon = ship.Turrets[i];

                if (weapon.Attributes.ProjectileType == SharedContent.ProjectileType.Beam)
                {
                    // The beam cooldown is forced to 1000 every frame for beam turrets.
                    weapon.BeamCoolDownTime = 1000;
                }

                // A turret at repair level 0 is drawn as damaged (smoke, fire, black colour,
                // layered just above the hull) when the trigger system reports damaged turrets and
                // the ship is neither warping nor removed; such a turret never aims or fires.
                if (this.ship.IsWarping == false && ship.Removable == false && scene.LocalGameData.AbaddonTurretInfo[i].RepairLevel == 0
                     && scene.TriggerSystem.DamagedTurrets(scene))
                {
                    scene.SmokeParticles.AddParticle(new Vector3(weapon.K.position, 0), Vector3.Zero);
                    scene.FireParticles.AddParticle(new Vector3(weapon.K.position, 0), Vector3.Zero);
                    weapon.Color = Color.Black;
                    weapon.LayerDepth = ship.LayerDepth + 0.00001f;
                }
                else if (this.ship.IsWarping == false && scene.LocalGameData.AbaddonTurretInfo[i].RepairLevel > 0)
                {
                    weapon.Color = Color.White;
                    if (weapon.AITarget != null)
                    {
                        Vector2 diff = weapon.AITarget.K.position - weapon.K.position;
                        float dist = diff.Length();
                        float projectileAccel = this.ship.Turrets[i].Attributes.ProjectileAccel;
                        float speedBoost = 0.0f;
                        if (projectileAccel > 0.0f)
                        {
                            // For a projectile that accelerates from rest, time to cover dist is
                            // sqrt(2 * dist / accel), and the speed it gains on average is half of
                            // accel times that time. Example: accel 200 and dist 10000 give a time
                            // of 10 and a boost of 1000.
                            speedBoost = 0.5f * projectileAccel * (float)Math.Sqrt(2.0f * dist / projectileAccel);
                        }
                        float projectileSpeed = weapon.Attributes.ProjectileSpeed + speedBoost;

                        Vector2 targetVel = weapon.AITarget.K.velocity;

                        // Target velocity is taken relative to the firing ship.
                        Vector2 relVel = targetVel - ship.K.velocity;

                        // Single-step lead: flight time is distance over projectile speed, and the
                        // aim point is where the target will be after that time. Example: dist
                        // 3000 at speed 1500 gives t = 2, so a relative velocity of (100, 0) moves
                        // the aim point 200 units ahead.
                        float t = dist / projectileSpeed;
                        Vector2 pos = weapon.AITarget.K.position + relVel * t;
                        weapon.K.orientation = (float)AngleHelper.GetAngle(pos - weapon.K.position);

                        weapon.IsFiring = true;
                        ship.TurretsFiring = true;
                    }
                }
            }
        }

        public void WriteBaseSyncPacket(PacketWriter packetWriter, NetworkSession networkSession)
        {
            // Sends from the first local gamer to each remote gamer separately, with the same
            // contents for each.
            LocalNetworkGamer gamer = networkSession.LocalGamers[0];

            foreach (NetworkGamer remoteGamer in networkSession.RemoteGamers)
            {
                packetWriter.Write(BaseSyncPacketType);
                // Gate targets are identified by PoolID and other targets by NetworkID, each cast
                // to a byte; the flag tells the reader whether to look in the ship pool or among
                // network NPC ships.
                bool nodeTarget = (currentTarget.Ship == scene.Spawner.Gates[0] || currentTarget.Ship == scene.Spawner.Gates[1]);

                packetWriter.Write(nodeTarget);
                if (nodeTarget)
                {
                    packetWriter.Write((byte)(currentTarget.Ship.PoolID));
                }
                else
                {
                    packetWriter.Write((byte)CurrentTarget.Ship.NetworkID);
                }
                packetWriter.Write((byte)CurrentTarget.TargetType);
                // Sender byte order, so the reader can tell whether packed floats need their bytes
                // reversed.
                packetWriter.Write(BitConverter.IsLittleEndian);
                // Each Vector2 is packed into a single float by PacketHelper and read back with
                // ReadSingle.
                packetWriter.Write(PacketHelper.Vector2ToPackedFloat(Ship.K.velocity));
                packetWriter.Write(PacketHelper.Vector2ToPackedFloat(Ship.K.position));
                packetWriter.Write(PacketHelper.Vector2ToPackedFloat(Ship.K.acceleration));

                packetWriter.Write(HasArrivedToFinalGate);
                packetWriter.Write(Destroyed);
                packetWriter.Write(ship.Armor);

                packetWriter.Write(scene.Spawner.VersusSpawnPoint);
                packetWriter.Write(scene.Spawner.VersusSpawnIndex);

                // Reliable delivery, so arrival and destruction flags are not lost.
                gamer.SendData(packetWriter, SendDataOptions.Reliable, remoteGamer);
            }
        }

        /// <summary>
        /// Reads the same fields in the same order as WriteBaseSyncPacket, starting with the target
        /// flag after the type byte.
        /// </summary>
        public void ReadBaseSyncPacket(PacketReader packetReader)
        {
            bool nodeTarget = packetReader.ReadBoolean();
            byte targetUID = packetReader.ReadByte();
            TargetType type = (TargetType)packetReader.ReadByte();
            
            // True when the sender's byte order matches this machine's.
            bool isSameEndianness = ((packetReader.ReadBoolean() == BitConverter.IsLittleEndian));
            Vector2 velocity = PacketHelper.PackedFloatToVector2(packetReader.ReadSingle(), isSameEndianness);
            Vector2 position = PacketHelper.PackedFloatToVector2(packetReader.ReadSingle(), isSameEndianness);
            Vector2 acceleration = PacketHelper.PackedFloatToVector2(packetReader.ReadSingle(), isSameEndianness);
            bool hasArrived = packetReader.ReadBoolean();
            // Destroyed and armor are taken straight from the sender.
            Destroyed = packetReader.ReadBoolean();
            ship.Armor = packetReader.ReadSingle();

            scene.Spawner.VersusSpawnPoint = packetReader.ReadVector2();
            scene.Spawner.VersusSpawnIndex = packetReader.ReadInt32();

            // Arrival at the final gate can be set by a packet but never cleared.
            if (hasArrived == true)
            {
                HasArrivedToFinalGate = true;
            }


            float desiredOrientation = (float)AngleHelper.GetAngle(velocity);
            float currentOrientation = (float)AngleHelper.GetAngle(ship.K.velocity);

            // Position is corrected only when both the remote and local positions are off screen,
            // or the camera is zoomed out below 0.01, and then only if they differ by more than
            // 450 units, so the ship does not visibly jump.
            if ((!position.Onscreen() && !ship.K.position.Onscreen()) || Scene.camera.zoom < 0.01)
            {
                if (Vector2.Distance(position, ship.K.position) > 450)
                {
                    ship.K.position = position;
                    ship.K.velocity = velocity;
                    ship.K.acceleration = acceleration;
                }
            }




            // The target ship below is looked up on every packet, not only when the type changes;
            // if the NPC id is unknown, the previous target ship is kept.
            if (currentTarget.TargetType != type)
            {
                currentTarget.TargetType = type;

            }
            {
                if (nodeTarget == true)
                {
                    currentTarget.Ship = scene.ShipPool.GetActiveNode(targetUID).Item;
                }
                else if (scene.NetworkShips.DoesNPCShipExist(targetUID))
                {
                    currentTarget.Ship = scene.NetworkShips.GetNPCShip(targetUID);
                }
            }





            if (HasArrivedToFinalGate == true)
            {
                Scene.camera.SetView(ship.K.position, .05f, 10, 400);
                // Checking IsWarping stops each later packet from restarting the warp-out.
                if (ship.IsWarping == false)
                {
                    ship.BeginWarpOut();
                }
            }
        }

        /// <summary>
        /// Upper limit on the lead time, in the same units as distance divided by speed, used to
        /// predict the target's position.
        /// </summary>
        private const float maxPrediction = 900.0f;

        public void ArriveToCurrentTarget()
        {
            // After reaching the final gate, or in the tutorial before the first repair, the ship
            // only stops rotating.
            if (HasArrivedToFinalGate == true || (scene.LocalGameData.GameMode == GameMode.Tutorial && scene.LocalGameData.FirstTutorialAbaddonRepair == false))
            {
                ship.K.rotation = 0.0f;
                return;
            }

            // Midpoint of the two gates, used as the centre of the intercept area.
            Vector2 middleOfGates = (scene.Spawner.Gates[0].K.position + scene.Spawner.Gates[1].K.position) / 2;
            

            // In Intercept mode or level 7, until scene.Time reaches 540, the ship hunts the
            // nearest enemy heavier than 100000 within 25000 units of the gate midpoint. It
            // retargets when the current target is removed, is a gate, or is more than 25000 units
            // from the midpoint. With no such enemy, it targets gate 1 and halts within 25000
            // units of it. From 540 on, it targets gate 0.
            if (scene.LocalGameData.GameMode == GameMode.Intercept || scene.LocalGameData.CurrentLevel == 7)
            {
                if (scene.Time < 540)
                {
                    if (currentTarget.Ship.Removable == true || currentTarget.Ship == scene.Spawner.Gates[0] || currentTarget.Ship == scene.Spawner.Gates[1] || Vector2.Distance(currentTarget.Ship.K.position, middleOfGates) > 25000)
                    {
                        Ship closestAbaddon = null;
                        float closestDistance = 1e11f;
                        foreach (Ship enemyShip in scene.EnemyShips)
                        {
                            if (enemyShip.Removable == false && enemyShip.IsWarping == false)
                                if (enemyShip.Attributes.Weight > 100000 && Vector2.Distance(enemyShip.K.position, middleOfGates) < 25000)
                                {
                                    float distance = Vector2.Distance(ship.K.position, enemyShip.K.position);
                                    if (distance < closestDistance)
                                    {
                                        closestAbaddon = enemyShip;
                                        closestDistance = distance;
                                    }
                                }
                        }
                        if (closestAbaddon == null)
                        {
                            currentTarget.Ship = scene.Spawner.Gates[1];
                            if (Vector2.Distance(scene.Spawner.Gates[1].K.position, ship.K.position) < 25000)
                            {
                                ship.K.velocity = Vector2.Zero;
                                ship.K.acceleration = Vector2.Zero;
                                ship.K.rotation = 0.0f;

                                return;
                            }

                        }
                        else
                        {
                            currentTarget.Ship = closestAbaddon;
                        }
                    }
                }
                else
                {
                    currentTarget.Ship = scene.Spawner.Gates[0];
                }

                    
            }

            // Story level 6 follows the same pattern with extra-large enemies and no area limit,
            // and falls back to gate 0, halting within 7000 units of it.
            if (scene.LocalGameData.GameMode == GameMode.Story && scene.LocalGameData.CurrentLevel == 6)
            {

                if (currentTarget.Ship.Removable == true || currentTarget.Ship == scene.Spawner.Gates[0] || currentTarget.Ship == scene.Spawner.Gates[1])
                {
                    Ship closestAbaddon = null;
                    float closestDistance = 1e11f;
                    foreach (Ship enemyShip in scene.EnemyShips)
                    {
                        if (enemyShip.Removable == false && enemyShip.IsWarping == false)
                            if (enemyShip.Attributes.SizeType == SharedContent.ShipSizeType.ExtraLarge)
                            {
                                float distance = Vector2.Distance(ship.K.position, enemyShip.K.position);
                                if (distance < closestDistance)
                                {
                                    closestAbaddon = enemyShip;
                                    closestDistance = distance;
                                }
                            }
                    }
                    if (closestAbaddon == null)
                    {
                        currentTarget.Ship = scene.Spawner.Gates[0];
                        if (Vector2.Distance(scene.Spawner.Gates[0].K.position, ship.K.position) < 7000)
                        {
                            ship.K.velocity = Vector2.Zero;
                            ship.K.acceleration = Vector2.Zero;
                            ship.K.rotation = 0.0f;

                            return;
                        }

                    }
                    else
                    {
                        currentTarget.Ship = closestAbaddon;
                    }
                }


            }



                Vector2 projectedTargetPosition;


                // Lead pursuit: the lead time is distance over own speed, capped at maxPrediction.
                // Example: distance 9000 at speed 300 gives 30, so a target moving at (10, 0) is
                // aimed 300 units further along x.
                Vector2 tar = currentTarget.Ship.K.position - ship.K.position;
                float normD = tar.Length();

                float reactionTime = normD / (ship.Speed);

                if (reactionTime > maxPrediction)
                    reactionTime = maxPrediction;

                projectedTargetPosition = currentTarget.Ship.K.position + currentTarget.Ship.K.velocity * reactionTime;

                tar = projectedTargetPosition - ship.K.position;

                float d = tar.Length();

                // The arrival radius is 100, widened to 8000 for Story level 6.
                float arrivalPointDistance = 100;
                if (scene.LocalGameData.CurrentLevel == 6 && scene.LocalGameData.GameMode == GameMode.Story)
                {
                    arrivalPointDistance = 8000;
                }
                if (d < arrivalPointDistance)
                {
                    // Arrival counts only for gate 0 in Intercept, for any target in Story, and in
                    // the tutorial once it is finished. Non-Story modes then warp out this ship
                    // and every friendly ship; Story only sets HasArrived. Both save the remaining
                    // armor to LocalGameData.
                    if ((scene.LocalGameData.GameMode == GameMode.Intercept && currentTarget.Ship == scene.Spawner.Gates[0]) ||
                    scene.LocalGameData.GameMode == GameMode.Story || (scene.LocalGameData.GameMode == GameMode.Tutorial && scene.Spawner.TutorialFinished == true))
                    {
                        ship.K.velocity = new Vector2(0f, 0f);
                        ship.K.acceleration = new Vector2(0f, 0f);
                        ship.K.rotation = 0.0f;
                        if (scene.LocalGameData.GameMode != GameMode.Story)
                        {
                            Scene.camera.SetView(ship.K.position, .05f, 10, 400);
                            HasArrivedToFinalGate = true;
                            ship.BeginWarpOut();
                        }
                        else
                        {
                            HasArrived = true;
                        }
                        scene.LocalGameData.AbaddonArmor = ship.Armor;

                        if (scene.LocalGameData.GameMode != GameMode.Story)
                        {
                            foreach (Ship playerShip in scene.FriendlyShips)
                            {
                                playerShip.BeginWarpOut();
                            }
                        }

                        return;
                    }
                }

                // In Story mode the ship halts once its projected target is within 22500 units,
                // whatever the target.
                if ((d < 22500.0f) && scene.LocalGameData.GameMode == GameMode.Story)
                {
                    ship.K.velocity = new Vector2(0, 0f);
                    ship.K.acceleration = new Vector2(0, 0f);
                    ship.K.rotation = 0.0f;
                    if (HasArrivedAtStation == false)
                    {
                        HasArrivedAtStation = true;
                    }

                    return;
                }

                // Decelerate in proximity to target
                float desiredSpeed = ship.Speed;
                // Speed falls linearly inside 400 units; at distance 100 the desired speed is a
                // quarter of full speed.
                if (d < 400.0f)
                {
                    desiredSpeed = (ship.Speed * d) / 400.0f;
                }

                // Move towards target
                Vector2 vel = tar;
                vel.Normalize();
                vel *= desiredSpeed;

                // Turn: Accelerate towards target (Newtonian physics dictates that you can't just turn)
                Vector2 acc = vel;
                // The steering force is the desired velocity minus the current velocity, capped at
                // thrust divided by weight. Example: thrust 5000 and weight 100 limit it to 50.
                acc -= ship.K.velocity;

                float forwardAcceleration = ship.Attributes.Thrust / ship.Attributes.Weight;
                if (acc.Length() > forwardAcceleration)
                {
                    acc.Normalize();
                    acc *= forwardAcceleration;
                }

                ship.K.acceleration = acc;

                // The hull turns to face its direction of travel, not the target.
                Steering.GetFaceSteering(ship, (float)AngleHelper.GetAngle(Ship.K.velocity));
        }
    }
}
