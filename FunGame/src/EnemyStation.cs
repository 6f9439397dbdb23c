/*
 * Models an enemy station as four part ships held at fixed offsets around a center ship, all added
 * to the scene as enemies. Create must run before LoadContent, Update or the packet methods,
 * because they all use the ships it makes. Each Update turns the whole station a fixed step, moves
 * the parts onto their rotated offsets and fires their guns. It keeps the center invulnerable
 * while any part survives, and after the center is removed it runs a timed explosion sequence that
 * Draw fades out. The packet methods send the center's and each part's state, and ReadPacket
 * applies it in the same field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace FunGame {
    /// <summary>
    /// Enemy station with four sections.
    /// </summary>
    public class EnemyStation {
        /// <summary>
        /// A slot becomes null once its part is gone, and Update, the packet methods and the
        /// destruction checks all treat null as destroyed.
        /// </summary>
        private Ship[] partShip = new Ship[4];
        public Ship[] PartShips { get { return partShip; } }

        private Ship centerShip;
        private Scene scene;
        /// <summary>
        /// Offsets from the center for each slot, matched by index to angles and to the textures in
        /// LoadContent. Slot 0 sits about 623 units up (negative y), 1 below, 2 left and 3 right.
        /// </summary>
        private Vector2[] offset = new Vector2[] { new Vector2(2, -623), new Vector2(-5, 633), new Vector2(-630, 0), new Vector2(627, 8) };
        /// <summary>
        /// Each slot's base facing, added to the station's turning angle in Update.
        /// </summary>
        private float[] angles = new float[] { 0.5f * -MathHelper.Pi, 0.5f * MathHelper.Pi, MathHelper.Pi, 0 };
        private Vector2 position;
        public Vector2 Position { get { if (centerShip != null) return centerShip.K.position; return Vector2.Zero; } }
        private float currentOrientation;
        public bool IsCreated = false;
        /// <summary>
        /// A scratch entity that every GetPursueEntity call overwrites and returns, so a result
        /// must be used before the next call.
        /// </summary>
        private Entity pursueEntity = new Entity();
        private TurretGOB turretGob = new TurretGOB();

        //Destruction
        public bool CenterDestroyed { get; set; }
        /// <summary>
        /// Radians added to the orientation on every Update call, so the turning speed depends on
        /// the frame rate rather than on elapsed time.
        /// </summary>
        private const float initialRotationSpeed = 0.01f;
        private float currentRotationSpeed = initialRotationSpeed;
        private const double constDestroyTime = 3;
        /// <summary>
        /// Seconds left in the explosion sequence after the center is destroyed. It counts down
        /// from 3 and sets the fade in Draw.
        /// </summary>
        private double destroyTime = constDestroyTime;
        private Conditions Conditions = new Conditions();
        public EnemyStation() { }

        public void Create(Vector2 position, Scene scene) {
            this.scene = scene;
            // This position stays the fixed pivot for the whole station. Update never moves it.
            this.position = position;

            for (int i = 0; i < 4; ++i) {
                partShip[i] = scene.AddShip(position + offset[i], EntityType.ENEMY_TYPE, NetworkEntityType.EnemyType, false);
                partShip[i].K.orientation = angles[i];
                partShip[i].LayerDepth = .4966f;
                partShip[i].IsEnemyStation = true;
            }

            centerShip = scene.AddShip(position, EntityType.ENEMY_TYPE, NetworkEntityType.EnemyType, false);
            centerShip.IsEnemyStation = true;
            centerShip.LayerDepth = .495f;
            IsCreated = true;
        }

        public void LoadContent() {
            partShip[0].LoadStationContent("EnemyStationPart1");
            partShip[1].LoadStationContent("EnemyStationPart2");
            partShip[2].LoadStationContent("EnemyStationPart3");
            partShip[3].LoadStationContent("EnemyStationPart4");
            centerShip.LoadStationContent("EnemyStationCenter");
        }

        /// <summary>
        /// Destroys all parts of the station.
        /// </summary>
        public void DestroyStation() {
            // Sets armor to zero on the center and every surviving part, but only while the
            // station is not already destroyed.
            if (IsDestroyed() == false) {
                centerShip.Armor = 0;
                for (int i = 0; i < 4; ++i) {
                    if (partShip[i] != null) {
                        partShip[i].Armor = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Stops beam weapons from switching on unintentionally
        /// </summary>
        public void UpdateBeamWeapons(Ship ship) {
            // Clears the firing flags of beam guns and the ship-wide flags. In Update,
            // HandleTurretFiring and HandleShooting run right after this and set them again.
            ship.FixedGunsFiring = false;
            for (int gunIndex = 0; gunIndex < ship.Attributes.NumGuns; ++gunIndex) {
                if (ship.FixedGuns[gunIndex].Attributes.ProjectileType == SharedContent.ProjectileType.Beam) {
                    ship.FixedGuns[gunIndex].IsFiring = false;
                }
            }

            ship.TurretsFiring = false;
            for (int gunIndex = 0; gunIndex < ship.Attributes.NumTurrets; ++gunIndex) {
                Weapon thisGun = ship.Turrets[gunIndex];

                if (thisGun.Attributes.ProjectileType == SharedContent.ProjectileType.Beam) {
                    thisGun.IsFiring = false;
                }
            }
        }

        public void Update(GameTime gameTime) {
            // Removable parts are taken out of the scene's enemy list and their slots set to null
            // first, so the loop below skips them.
            for (int i = 0; i < 4; ++i) {
                if (partShip[i] != null) {
                    if (partShip[i].Removable) {
                        scene.EnemyShips.Remove(partShip[i]);
                        partShip[i] = null;
                    }
                }
            }

            currentOrientation += currentRotationSpeed;
            centerShip.K.orientation = currentOrientation;
            int index = 0;
            foreach (Ship ship in partShip) {
                if (ship != null) {
                    ship.K.orientation = currentOrientation + angles[index];
                    Vector2 rotatedOffset = Extensions.Rotate(offset[index], currentOrientation);
                    // For example, at orientation 0 and scale 1, slot 3 is placed at position +
                    // (627, 8). As the station turns, the offset turns with it.
                    partShip[index].K.position = position + rotatedOffset * partShip[index].Scale;
                    // The velocity is the offset turned by −π/2 and scaled to length 30, which
                    // points along the circle of travel. The position itself is still set directly
                    // above.
                    partShip[index].K.velocity = Extensions.Rotate(rotatedOffset, -MathHelper.PiOver2);
                    partShip[index].K.velocity.Normalize();
                    partShip[index].K.velocity *= 30.0f;
                    UpdateBeamWeapons(ship);
                    HandleTurretFiring(ship);
                    HandleShooting(ship);
                    if (ship == scene.Player.CurrentTarget) {
                        ship.Targeted = true;
                    }
                    else {
                        ship.Targeted = false;
                    }

                    // Determine flash color from last damage taken (for diff. players)
                    ship.Color = Color.Lerp(Color.Red, Color.White, ship.TimeSinceLastDamageSeconds / 0.15f);
                }
                // The index advances even for a null slot, so it stays matched to offset and
                // angles.
                index++;
            }

            // The center can't be hurt while any part remains. Once all parts are gone it becomes
            // vulnerable and starts firing its own guns.
            if (IsPartsDestroyed() == false) {
                centerShip.IsInvulnerable = true;
            } else {
                centerShip.IsInvulnerable = false;
                if (centerShip.Removable == false) {
                    UpdateBeamWeapons(centerShip);
                    HandleTurretFiring(centerShip); 
                    HandleShooting(centerShip);
                }
            }

            if (centerShip == scene.Player.CurrentTarget) {
                centerShip.Targeted = true;
            }
            else {
                centerShip.Targeted = false;
            }

            if (CenterDestroyed == false) {
                centerShip.Color = Color.Lerp(Color.Red, Color.White, centerShip.TimeSinceLastDamageSeconds / 0.15f);
            }

            //Destroy
            if (centerShip.Removable == true && CenterDestroyed == false) {
                CenterDestroyed = true;
                Scene.camera.SetView(centerShip.K.position, 0.1f, 5.0, 400.0f);
                scene.EnemyShips.Remove(centerShip);
            }

            // While time remains, about a third of frames (rand > 0.66) play a crack sound and
            // spawn an explosion up to 2000 units from the pivot, sized from 200 to 1500. The
            // local offset here is a random direction, not the part offsets.
            if (CenterDestroyed == true  && destroyTime >= 0) {
                float rand = RandomMath.RandomBetween(0.0f, 1.0f);
                destroyTime -= gameTime.ElapsedGameTime.TotalSeconds;
                if (rand > 0.66f) {
                    Vector2 offset = RandomMath.RandomDirection();
                    float random = RandomMath.RandomBetween(-2000, 2000);
                    float randScale = RandomMath.RandomBetween(200, 1500);
                    scene.AudioManager.PlaySound("ExplosionCrack", 2, 0, Scene.camera, position);
                    scene.AddShipExplosion(position + offset * random, randScale, 0, EntityType.PLAYER_TYPE, Color.White, randScale, true);
                }
            }
        }

        /// <summary>
        /// Draws the enemy station.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, ContentManager content) {
            if (destroyTime > 0 && CenterDestroyed) {
                // Alpha follows the time left: 1.5 s of 3 gives 0.5, so the center texture fades
                // out over the sequence.
                Color color = new Color(1, 1, 1, (float)destroyTime / (float)constDestroyTime);
                Texture2D mainTexture = content.Load<Texture2D>(@"Images/EnemyStationCenter");
                // Drawn relative to the camera position, with its origin at the texture's center,
                // so it turns in place at the pivot.
                spriteBatch.Draw(mainTexture, position - Scene.camera.K.position, null, color, currentOrientation, new Vector2(mainTexture.Width, mainTexture.Height) / 2, centerShip.Attributes.Scale, SpriteEffects.None, 0);
            }
        }

        public void HandleTurretFiring(Ship ship) {
            ship.TurretsFiring = false;
            for (int gunIndex = 0; gunIndex < ship.Attributes.NumTurrets; ++gunIndex) {
                Weapon thisGun = ship.Turrets[gunIndex];
                if (thisGun.Attributes.ProjectileType == SharedContent.ProjectileType.Beam) {
                    // Beam cooldown is set to 1000 on every call, for every beam turret.
                    thisGun.BeamCoolDownTime = 1000;
                }

                // Below half armor the target comes from UpdateEnemy, otherwise from
                // UpdateEnemyCarrier.
                if (ship.Armor < ship.MaxArmor * 0.5) {
                    thisGun.AITarget = turretGob.UpdateEnemy(thisGun, scene);
                }
                else {
                    thisGun.AITarget = turretGob.UpdateEnemyCarrier(thisGun, scene);
                }

                if (thisGun.AITarget != null) {
                    Vector2 distance = thisGun.AITarget.K.position - thisGun.K.position;
                    float distanceLength = distance.Length();
                    float acceleration = ship.Turrets[gunIndex].Attributes.ProjectileAccel;
                    float initialVelocity = 0.0f;
                    if (acceleration > 0) {
                        // 0.5·a·√(2d/a) equals d/t, where t is the time to cover d from rest at
                        // acceleration a. For example, a = 2 and d = 100 give t = 10, which adds
                        // 10 to the speed estimate.
                        initialVelocity = 0.5f * acceleration * (float)Math.Sqrt((2 * distanceLength) / acceleration);
                    }

                    float estimatedProjectileSpeed = thisGun.Attributes.ProjectileSpeed + initialVelocity;
                    // Calls the overload with the ship first, which has no cap on lead time.
                    Entity entity = GetPursueEntity(ship, thisGun.AITarget, estimatedProjectileSpeed, true);
                    thisGun.K.orientation = (float)AngleHelper.GetAngle(entity.K.position - thisGun.K.position);
                    thisGun.IsFiring = true;
                    ship.TurretsFiring = true;
                }
            }
        }

        public void HandleShooting(Ship ship) {
            // Ships with no guns are left alone. Otherwise every fixed gun, beam or not, is set to
            // fire.
            if (ship.Attributes.NumGuns < 1) return;
            foreach (Weapon gun in ship.FixedGuns) {
                if (gun.Attributes.ProjectileType == SharedContent.ProjectileType.Beam) {
                    gun.BeamCoolDownTime = 1000;
                }
                gun.IsFiring = true;
            }
            ship.FixedGunsFiring = true;
        }

        /// <summary>
        /// Predicts where the target will be: time = distance / predictSpeed, capped at 80. For
        /// example, 1200 / 20 = 60, but 2000 / 20 = 100 becomes 80. The target's velocity, minus
        /// the ship's when relative, is applied for that time. A zero speed returns the target's
        /// current position and avoids dividing by zero.
        /// </summary>
        public Entity GetPursueEntity(Entity target, float predictSpeed, bool useRelativeSpeed, Ship ship) {
            Vector2 difference = (target.K.position) - (ship.K.position);
            float differenceLength = difference.Length();
            pursueEntity.K.position = target.K.position;
            if (predictSpeed == 0.0f) {
                return pursueEntity;
            }

            float timeToWait = differenceLength / predictSpeed;
            if (timeToWait > 80.0f) {
                timeToWait = 80.0f;
            }

            Vector2 speed = target.K.velocity;
            if (useRelativeSpeed) {
                speed -= ship.K.velocity;
            }

            pursueEntity.K.position += speed * timeToWait;
            return pursueEntity;
        }

        public void WriteInitialPacket(PacketWriter packetWriter) {
            LocalNetworkGamer lp = scene.NetworkSession.LocalGamers[0];
            // As host, registers the center and the surviving parts with the network ship list
            // before sending.
            scene.NetworkShips.HostAddNPCShip(centerShip);
            for (int i = 0; i < 4; ++i) {
                if (partShip[i] != null) {
                    scene.NetworkShips.HostAddNPCShip(partShip[i]);
                }
            }

            foreach (NetworkGamer networkGamer in scene.NetworkSession.RemoteGamers) {
                // Layout: type byte, center id, orientation, destroyed flag, armor, shields and
                // energy. Then each of the four slots has a presence flag, followed by id, armor,
                // shields and energy when present. ReadPacket starts at the center id, so the type
                // byte must be read before it is called.
                packetWriter.Write((byte)PacketType.StationPacket);
                packetWriter.Write(centerShip.NetworkID);
                packetWriter.Write(currentOrientation);
                packetWriter.Write(CenterDestroyed);
                packetWriter.Write(centerShip.Armor);
                packetWriter.Write(centerShip.Shields);
                packetWriter.Write(centerShip.Energy);
                for (int shipID = 0; shipID < 4; ++shipID) {
                    if (partShip[shipID] != null) {
                        packetWriter.Write(true);
                        packetWriter.Write(partShip[shipID].NetworkID);
                        packetWriter.Write(partShip[shipID].Armor);
                        packetWriter.Write(partShip[shipID].Shields);
                        packetWriter.Write(partShip[shipID].Energy);
                    }
                    else {
                        packetWriter.Write(false);
                    }
                }
                // The full packet is written again and sent reliably to each remote gamer in turn.
                lp.SendData(packetWriter, SendDataOptions.Reliable, networkGamer);
            }
        }

        public void WriteExistingPacket(PacketWriter packetWriter, byte id) {
            LocalNetworkGamer lp = scene.NetworkSession.LocalGamers[0];
            // Sends the same layout to one gamer found by id, and sends nothing if no gamer has
            // that id.
            NetworkGamer networkGamer = scene.NetworkSession.FindGamerById(id);
            if (networkGamer == null) {
                return;
            }

            packetWriter.Write((byte)PacketType.StationPacket);
            packetWriter.Write(centerShip.NetworkID);
            packetWriter.Write(currentOrientation);
            packetWriter.Write(CenterDestroyed);
            packetWriter.Write(centerShip.Armor);
            packetWriter.Write(centerShip.Shields);
            packetWriter.Write(centerShip.Energy);
            for (int shipID = 0; shipID < 4; ++shipID) {
                if (partShip[shipID] != null) {
                    packetWriter.Write(true);
                    packetWriter.Write(partShip[shipID].NetworkID);
                    packetWriter.Write(partShip[shipID].Armor);
                    packetWriter.Write(partShip[shipID].Shields);
                    packetWriter.Write(partShip[shipID].Energy);
                }
                else {
                    packetWriter.Write(false);
                }
            }
            lp.SendData(packetWriter, SendDataOptions.Reliable, networkGamer);
        }

        public void ReadPacket(PacketReader packetReader) {
            int networkID = packetReader.ReadInt32();
            scene.NetworkShips.AddNPCShip(centerShip, networkID);
            currentOrientation = packetReader.ReadSingle();
            // The sender's destroyed flag is stored as the center's Removable, which triggers the
            // destruction branch of Update on this side.
            centerShip.Removable = packetReader.ReadBoolean();
            centerShip.Armor = packetReader.ReadSingle();
            centerShip.Shields = packetReader.ReadSingle();
            centerShip.Energy = packetReader.ReadSingle();
            for (int i = 0; i < 4; ++i) {
                // A slot already null here still consumes the sender's fields for that slot, which
                // are discarded.
                bool exists = packetReader.ReadBoolean();
                if (partShip[i] != null) {
                    if (exists) {
                        int partID = packetReader.ReadInt32();
                        scene.NetworkShips.AddNPCShip(partShip[i], partID);
                        partShip[i].Armor = packetReader.ReadSingle();
                        partShip[i].Shields = packetReader.ReadSingle();
                        partShip[i].Energy = packetReader.ReadSingle();
                    }
                    else {
                        // A part missing from the sender's packet is marked removable and its slot
                        // cleared here.
                        partShip[i].Removable = true;
                        partShip[i] = null;
                    }
                }
                else if (exists) {
                    packetReader.ReadInt32();
                    packetReader.ReadSingle();
                    packetReader.ReadSingle();
                    packetReader.ReadSingle();
                }
            }
        }

        /// <summary>
        /// The same prediction as the other overload, but with no cap on the lead time.
        /// </summary>
        public Entity GetPursueEntity(Ship ship, Entity target, float predictSpeed, bool useRelativeSpeed) {
            Vector2 difference = (target.K.position) - (ship.K.position);
            float differenceLength = difference.Length();
            pursueEntity.K.position = target.K.position;
            if (predictSpeed == 0.0f) {
                return pursueEntity;
            }

            float timeToWait = differenceLength / predictSpeed;
            Vector2 speed = target.K.velocity;
            if (useRelativeSpeed) {
                speed -= ship.K.velocity;
            }

            pursueEntity.K.position += speed * timeToWait;
            return pursueEntity;
        }

        /// <summary>
        /// True only when all four slots are null and CenterDestroyed is set.
        /// </summary>
        public bool IsDestroyed() {
           foreach (Ship ship in partShip) {
               if (ship != null) {
                   return false;
               }
           }

           if (CenterDestroyed == false) {
               return false;
           }
           return true;
        }

        public bool IsPartsDestroyed() {
            foreach (Ship ship in partShip) {
                if (ship != null) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts the non-null slots, from 0 to 4.
        /// </summary>
        public int RemainingParts() {
            int count = 0;
            foreach (Ship ship in partShip) {
                if (ship != null) {
                    count++;
                }
            }
            return count;
        }
    }
}
