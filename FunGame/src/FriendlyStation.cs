/*
 * Runs a scene ship as a friendly base. Create spawns it. LoadContent loads its station art and
 * records one repaired flag per turret. Update runs each frame to sound an armor alarm, aim and
 * fire turrets, tint damage, and play the destruction sequence. Call Create, then LoadContent,
 * then Update, because the turret flags that HandleTurretFiring indexes are filled in LoadContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SharedContent;

namespace FunGame
{
    public class FriendlyStation
    {
        private TurretGOB turretGob = new TurretGOB();
        public Ship Ship = null;
        public bool Created = false;
        public bool Destroyed = false;

        private bool repaired = true;
        private int currentRepairTurret = 0;
        /// <summary>
        /// Seconds of explosion effects left after destruction. It counts down from 3, and
        /// DoneExploding becomes true at or below zero.
        /// </summary>
        private double destroyTime = constDestroyTime;
        private const double constDestroyTime = 3.0;

        private Scene scene;

        /// <summary>
        /// Reused on every GetPursueEntity call, so each returned entity is overwritten by the next
        /// call.
        /// </summary>
        Entity pursueEntity = new Entity();
        /// <summary>
        /// One flag per turret, in Ship.Turrets order. Each starts with the repaired value given to
        /// Create.
        /// </summary>
        private List<bool> turretRepaired = new List<bool>();

        /// <summary>
        /// Seconds part of the total game time at the last Update, used to play the alarm at most
        /// once per second.
        /// </summary>
        private int lastSecond = 0;

        public bool DoneExploding
        {
            get { return destroyTime <= 0.0; }
        }

        /// <summary>
        /// Marks turrets repaired strictly in index order. Calls made after the last turret is
        /// repaired do nothing.
        /// </summary>
        public void RepairTurret()
        {
            if (currentRepairTurret < turretRepaired.Count)
            {
                turretRepaired[currentRepairTurret] = true;
                currentRepairTurret++;
            }
        }

        public void Create(Vector2 position, Scene scene, int index, bool repaired)
        {
            this.scene = scene;
            this.repaired = repaired;

            // A non-negative index adds the ship as a player-type entity with that index. A
            // negative index adds it as an enemy type with no index.
            if (index >= 0)
            {
                Ship = scene.AddShip(position, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerBaseType, index, false);
            }
            else
            {
                Ship = scene.AddShip(position, EntityType.ENEMY_TYPE, NetworkEntityType.PlayerBaseType, false);
            }
            Ship.LayerDepth = 0.3f;
            Created = true;
            if(scene.LocalGameData.CurrentLevel == 1)
                scene.FriendlyShips.Remove(Ship);
        }

        public void LoadContent()
        {
            Ship.LoadStationContent("FriendlyStation");
            Ship.LayerDepth = 0.3f;

            // The loop variable is unused; the loop only adds one flag per turret.
            foreach (Weapon turret in Ship.Turrets)
            {
                turretRepaired.Add(repaired);
            }
        }

        public void HandleTurretFiring()
        {
            Ship.TurretsFiring = false;
            for (int i = 0; i < Ship.Attributes.NumTurrets; ++i)
            {
                Weapon turret = Ship.Turrets[i];
                if (turret.Attributes.ProjectileType == ProjectileType.Beam)
                {
                    turret.BeamCoolDownTime = 1000;
                }

                turret.AITarget = turretGob.UpdateFriendly(turret, scene.EnemyShips, ShipSizeType.Small);

                //damage turret
                if (!Ship.IsWarping && !Ship.Removable && !turretRepaired[i])
                {
                    scene.SmokeParticles.AddParticle(new Vector3(turret.K.position, 0), Vector3.Zero);
                    scene.FireParticles.AddParticle(new Vector3(turret.K.position, 0), Vector3.Zero);

                    turret.Color = Color.Black;
                    turret.LayerDepth = Ship.LayerDepth + 0.00001f;
                }

                // Only repaired turrets that have a target aim and fire.
                if (turret.AITarget != null && turretRepaired[i])
                {
                    turret.Color = Color.White;

                    Vector2 delta = (turret.AITarget.K.position - turret.K.position);
                    float distance = delta.Length();
                    float accel = Ship.Turrets[i].Attributes.ProjectileAccel;
                    // Adds the average extra speed of a projectile accelerating from rest over the
                    // target distance. Covering d takes sqrt(2d/a), and half of a·t is the average
                    // gain. For example, a=200 and d=400 give t=2 and extraVel=200.
                    float extraVel = (accel <= 0) ? 0 : .5f * accel * (float)Math.Sqrt(2 * distance / accel);
                    float speed = turret.Attributes.ProjectileSpeed + extraVel;
                    Entity pursueEntity = GetPursueEntity(Ship, turret.AITarget, speed, true);
                    turret.K.orientation = (float)AngleHelper.GetAngle(pursueEntity.K.position - turret.K.position);
                    turret.IsFiring = true;
                    Ship.TurretsFiring = true;
                }
            }
        }

        /// <summary>
        /// Leads the target linearly. Flight time is the distance from the ship divided by
        /// predictSpeed. The target is moved ahead by its velocity, minus the ship's when
        /// useRelativeSpeed is set, for that time. For example, distance 1000 at speed 500 gives 2
        /// s, so velocity (100,0) shifts the aim point 200 along X. A speed of zero returns the
        /// target's current position.
        /// </summary>
        public Entity GetPursueEntity(Ship ship, Entity target, float predictSpeed, bool useRelativeSpeed)
        {
            Vector2 distance = target.K.position - ship.K.position;
            float distanceLength = distance.Length();
            pursueEntity.K.position = target.K.position;
            if (predictSpeed == 0)
                return pursueEntity;
            float time = distanceLength / predictSpeed;
            Vector2 relV = target.K.velocity;
            if (useRelativeSpeed)
                relV -= ship.K.velocity;
            pursueEntity.K.position += relV * time;
            return pursueEntity;
        }

        public void Update(GameTime gameTime)
        {
            // Runs once, on the first Update after the ship becomes removable. It frames the
            // camera on the wreck and drops the ship from the friendly list.
            if (Ship.Removable && Destroyed == false)
            {
                Destroyed = true;
                Scene.camera.SetView(Ship.K.position, 0.1f, 8.0, 400.0f);
                scene.FriendlyShips.Remove(Ship);
            }

            float maxArmor = Ship.MaxArmor;
            float armor = Ship.Armor;

            if (gameTime.TotalGameTime.Seconds != lastSecond)
            {
                // Sounds below 45% of max armor; for example, under 450 when max armor is 1000.
                if (armor < 0.45f * maxArmor)
                {
                    scene.AudioManager.PlaySound("Alarm", 0.75f, 1, Scene.camera, Scene.camera.K.position);
                }
            }
            lastSecond = gameTime.TotalGameTime.Seconds;

            // Turrets stay idle only on level 1 in story mode.
            if (scene.LocalGameData.CurrentLevel != 1 || scene.LocalGameData.GameMode != GameMode.Story)
                HandleTurretFiring();

            // Red at the moment of damage, fading toward white over 0.15 s. At 0.075 s the color
            // is halfway.
            Ship.Color = Color.Lerp(Color.Red, Color.White, Ship.TimeSinceLastDamageSeconds / 0.15f);

            if (Destroyed)
            {
                // Each frame until the time runs out, roughly one frame in three spawns a blast of
                // random size 200 to 1500. The blast lands up to 2000 units from the ship along a
                // random direction and plays a crack sound.
                if (destroyTime >= 0.0)
                {
                    float r = RandomMath.RandomBetween(0f, 1f);
                    destroyTime -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (r > .66)
                    {
                        Vector2 dir = RandomMath.RandomDirection();
                        float offsetDistance = RandomMath.RandomBetween(-2000, 2000);
                        float blastSize = RandomMath.RandomBetween(200, 1500);
                        scene.AudioManager.PlaySound("ExplosionCrack", 2.0f, 0, Scene.camera, Ship.K.position);

                        scene.AddShipExplosion(Ship.K.position + dir * offsetDistance, blastSize, 0, EntityType.PLAYER_TYPE, Color.White, blastSize, true);
                    }
                }
            }
        }
    }
}
