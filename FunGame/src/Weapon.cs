/*
 * Runs one weapon mounted on a ship: it follows its mount point as the owner turns, limits firing
 * by reload time and owner energy, and spawns projectiles or a continuous beam through the scene.
 * Initialize must come before LoadContent, because the layer depth is derived from the owner depth
 * stored there. Shoot creates shots or a beam and starts sounds and flashes; Update, called each
 * frame, drains energy while a beam lives, tracks beam overheating and removes the beam through
 * RemoveBeam when firing stops or a limit is hit. The weapon keeps only the owner's pool ID and
 * looks the ship up in the scene on each call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace FunGame
{
    public class Weapon : Entity
    {
        /// <summary>
        /// Pool ID of the owning ship; Update and Shoot resolve it through scene.GetShip.
        /// </summary>
        private int ownerID;
        private int indexPosition;
        public SharedContent.WeaponAttributes Attributes;
        private float ownerLayerDepth = 1f;
        /// <summary>
        /// Milliseconds left before a non-beam weapon can fire again; Shoot refuses while it is
        /// above zero.
        /// </summary>
        private double waitTime = 0;
        /// <summary>
        /// Copy of the reload time, refreshed from Attributes on every Update and used to reset
        /// waitTime after each shot.
        /// </summary>
        private double currentReloadTime = 100;
        private Entity aiTarget;
        private Projectile beam;
        private AnimatedSprite beamFlash;
        /// <summary>
        /// Handle of a looping sound (the beam hum or the flame loop), or -1 when no sound is
        /// playing.
        /// </summary>
        private int beamSoundEffectIndex = -1;
        private bool isFiring;
        private bool beamOverHeated ;
        /// <summary>
        /// Milliseconds a beam may stay on before it overheats; zero turns overheating off.
        /// </summary>
        public int BeamCoolDownTime;
        /// <summary>
        /// Beam heat counter in milliseconds. It rises while a beam is live and falls while
        /// overheated, and the overheat clears once it drops below zero.
        /// </summary>
        private double beamTime = -1;
        private SharedContent.ProjectileAttributes pAttribues = new SharedContent.ProjectileAttributes();

        public Weapon()
        {
            glowAmount = 0f;
            Attributes = new SharedContent.WeaponAttributes();
        }

        public Entity AITarget
        {
            get { return aiTarget; }
            set { aiTarget = value; }
        }
        public Projectile Beam
        {
            get { return beam; }
            set { beam = value; }
        }
        public bool IsFiring
        {
            get { return isFiring; }
            set { isFiring= value; }
        }

        public int OwnerId
        {
            get { return ownerID; }
        }

        /// <summary>
        /// Copies the owner's pool ID, scale, position and layer depth, and clears the beam heat
        /// and sound state so a pooled weapon can be reused.
        /// </summary>
        public void Initialize(Ship owner, Scene _scene, int id)
        {
            ownerID = owner.PoolID;
            scale = owner.Attributes.Scale;
            indexPosition = id;
            K.position = owner.K.position;
            ownerLayerDepth = owner.LayerDepth;
            beamSoundEffectIndex = -1;
            beamTime = -1;
            beamOverHeated = false;
            sprite = null;
            BeamCoolDownTime = 0;
        }

        /// <summary>
        /// Loads the attribute data by asset name and then applies it in the same way as the
        /// overload below.
        /// </summary>
        public override void LoadContent(string fileString)
        {
            Attributes = Scene.content.Load< SharedContent.WeaponAttributes>(fileString);
            if (Attributes.FileName != "")
            {
                base.LoadContent(Attributes.FileName);
            }
            K.position += Attributes.PositionalOffset ;
            
            // Fixed guns take a depth just below the owner's and turrets one just above it, so
            // turrets layer over the hull.
            layerDepth = Attributes.WeaponType == SharedContent.WeaponType.Fixed
                             ? ownerLayerDepth - 0.01f
                             : ownerLayerDepth + 0.02f;
        }

        public void LoadContent(SharedContent.WeaponAttributes weaponAttributes)
        {
            Attributes = weaponAttributes;
            // Unlike the string overload, this one also accepts a null FileName and skips the
            // sprite load in that case.
            if (Attributes.FileName != null && Attributes.FileName != "")
            {
                base.LoadContent(Attributes.FileName);
            }
            // This offset is only an initial placement; Update recomputes the position each frame
            // from the rotated offset.
            K.position += Attributes.PositionalOffset;
            layerDepth = Attributes.WeaponType == SharedContent.WeaponType.Fixed
                                           ? ownerLayerDepth - 0.01f
                                           : ownerLayerDepth + 0.02f;
        }

        public void Update(GameTime gameTime, Scene scene)
        {
            base.Update(gameTime);

            // The heat only counts down while overheated; otherwise it keeps its value until the
            // next beam adds to it.
            if (this.beamOverHeated)
                this.beamTime -= gameTime.ElapsedGameTime.TotalMilliseconds;

            if (this.beamTime < 0 )
                this.beamOverHeated = false;
            Ship owner = scene.GetShip(ownerID);
                // For non-beam weapons the only looped sound is the flame loop started in Shoot.
                // It stops once neither the fixed guns nor this weapon are firing, and otherwise
                // its volume follows the camera.
                if (Attributes.ProjectileType != SharedContent.ProjectileType.Beam)
                {
                    if (!owner.FixedGunsFiring&&!isFiring)
                    {
                        if(beamSoundEffectIndex>=0)
                        {
                            scene.AudioManager.StopSound(beamSoundEffectIndex);
                            beamSoundEffectIndex = -1;
                        }
                    }   
                    else if (beamSoundEffectIndex >= 0)
                    {
                        scene.AudioManager.AdjustVolumeOfPlayingSound(beamSoundEffectIndex,0.18f,Scene.camera, K.position);
                    }
                }

            // Rotates the mount offset by the owner's heading, then scales it. For example, offset
            // (10,0) at heading π/2 gives (0,10), and at owner scale 2 it becomes (0,20).
            float shipOrientation = owner.K.orientation;
            float sin = (float)Math.Sin(shipOrientation);
            float cos = (float)Math.Cos(shipOrientation);
            Vector2 newOffset = Attributes.PositionalOffset;
            Vector2 rotatedPoint = new Vector2(newOffset.X * cos - newOffset.Y * sin, newOffset.Y * cos + newOffset.X * sin);
            rotatedPoint = new Vector2(rotatedPoint.X * owner.Scale, rotatedPoint.Y * owner.Scale);
            K.position = owner.K.position + rotatedPoint;
           
            currentReloadTime = Attributes.ReloadTime;

            if (waitTime > 0)
            {
                waitTime -= gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            if (beam != null)
            {
                beam.HasEmpEffect = owner.HasEmpWeapons;

                if (!beam.Removable)
                {
                    // Drain is scaled to a 60 fps frame of 16.67 ms, so a 33.3 ms frame costs
                    // twice EnergyUse, and EMP weapons add another 60%.
                    owner.Energy -= Attributes.EnergyUse*(float)gameTime.ElapsedGameTime.TotalMilliseconds/16.666666f;
                    if (owner.HasEmpWeapons)
                        owner.Energy -= Attributes.EnergyUse * 0.60f * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 16.666666f;

                this.beamTime += gameTime.ElapsedGameTime.TotalMilliseconds;

                // Once the heat passes a nonzero cool-down limit the beam is marked overheated.
                // Removal follows below, and Shoot refuses a new beam until the heat falls below
                // zero.
                if (this.beamTime > this.BeamCoolDownTime && this.BeamCoolDownTime != 0)
                    this.beamOverHeated = true;
                }
                
                // A fixed beam stops only when the fixed guns and this weapon have both stopped
                // firing, or when energy, overheating or a disabled owner calls for it.
                if(Attributes.WeaponType == SharedContent.WeaponType.Fixed && ((!owner.FixedGunsFiring&&!isFiring)||owner.Energy<Attributes.EnergyUse || beamOverHeated || owner.Disabled))
                {
                    RemoveBeam(scene);
                }
                else if (Attributes.WeaponType == SharedContent.WeaponType.Turret && ((!owner.TurretsFiring||!isFiring)||owner.Energy<Attributes.EnergyUse) || beamOverHeated || owner.Disabled)
                {

                    // A turret beam stops if either the turret fire flag or isFiring is false, or
                    // energy is short. By operator precedence the overheat and disabled checks
                    // here apply to any weapon type.
                    RemoveBeam(scene);
                }
            }
        }

        /// <summary>
        /// Marks the beam and its flash removable so the scene drops them, and clears the
        /// references so Shoot can create a new beam.
        /// </summary>
        public void RemoveBeam(Scene scene)
        {
            if (beam != null)
            {
                beam.Removable = true;
                beam = null;
            }
            if (beamFlash != null)
            {
                beamFlash.Removable = true;
                beamFlash = null;
            }
            // Beam hums go through the beam-specific stop, and any other looped sound through the
            // general one. The index is then reset to -1 so a new loop can start.
            if (beamSoundEffectIndex >= 0)
            {
                if (Attributes.ProjectileType == SharedContent.ProjectileType.Beam)
                {
                    scene.AudioManager.StopBeamSound(beamSoundEffectIndex);
                }
                else
                {
                    scene.AudioManager.StopSound(beamSoundEffectIndex);
                }
                beamSoundEffectIndex = -1;
                
            }
        }

        /// <summary>
        /// Fires once. Non-beam weapons spawn a single projectile if reload and energy allow; beam
        /// weapons create a beam only when none is live and the weapon is not overheated.
        /// </summary>
        public void Shoot(Scene scene)
        {
            if (Attributes.ProjectileFileName == null)
                return;
            Ship owner = scene.GetShip(ownerID);
            // Both paths need at least one EnergyUse in stock. For the player, the sound plays
            // only when AddNotification returns true.
            if (Attributes.EnergyUse > owner.Energy)
            {
                if (owner == scene.Player.Ship)
                {
                    if (NotificationSystem.AddNotification("Out of Energy", Vector2.Zero, Color.Orange, false,
                                                           false, scene.Time))
                    {
                        scene.AudioManager.PlaySound("MenuError");
                    }
                }
                return;
            }
            if (Attributes.ProjectileType != SharedContent.ProjectileType.Beam)
            {
                if (waitTime > 0)
                {
                    return;
                }

                float aimAngle = (Attributes.WeaponType == SharedContent.WeaponType.Fixed
                                      ? owner.K.orientation
                                      : K.orientation);
                // The scene can return null, in which case nothing is fired and no energy or
                // reload time is spent.
                Projectile newShot = scene.AddProjectile(owner.Type, owner.NetType, ownerID, owner.NetworkID,indexPosition, Attributes);
                if (newShot == null)
                    return;
                newShot.LoadContent(Attributes.ProjectileFileName);
                newShot.AddMultiplier(Attributes.DamageMultiplier*owner.DamageAmplifier);
                newShot.DamageType = Attributes.DamageType;
                // Damage types from Energy upward are drawn in purple.
                if (newShot.DamageType >= SharedContent.DamageType.Energy)
                    newShot.Color = Color.Purple;
                newShot.HasEmpEffect = owner.HasEmpWeapons;
                if (newShot.Attributes.Name == "Mega Seeker")
                {
                    newShot.HasEmpEffect = true;
                }
                // Rail shots spawn three times farther from the muzzle than other shots, at 150
                // instead of 50 units before scaling.
                float distanceFromShip = 50f;
                if (Attributes.ProjectileFileName.Contains("Rail"))
                {
                    distanceFromShip = 150f;
                }
                // The aim is spread uniformly across AngularRandomness, centered on the aim angle.
                Vector2 direction = AngleHelper.ToVector(aimAngle + RandomMath.RandomBetween(-Attributes.AngularRandomness / 2, Attributes.AngularRandomness / 2));
                // The spawn point also adds the player ship's velocity scaled to this frame's
                // length, whoever the owner is.
                newShot.K.position = this.K.position + direction * distanceFromShip * this.scale + scene.Player.Ship.K.velocity * (float)scene.GameTime.ElapsedGameTime.TotalMilliseconds / 16.666666f;

                newShot.K.velocity = direction;
                // Acceleration is set along the unit direction before speed is applied, so the
                // steering uses the pure heading.
                if (Attributes.ProjectileAccel > 0)
                {
                    newShot.CurrentSteering.linear = newShot.K.velocity;
                    newShot.CurrentSteering.linear.Normalize();
                    newShot.CurrentSteering.linear *= Attributes.ProjectileAccel;
                }
                
                // Speed is applied before the owner's velocity is added, so shots inherit the
                // ship's motion on top of their own speed.
                newShot.K.velocity *= new Vector2(Attributes.ProjectileSpeed, Attributes.ProjectileSpeed);
                
                {
                    newShot.K.velocity += owner.K.velocity;
                    newShot.K.orientation = aimAngle;
                    
                }
                if (Attributes.ProjectileType == SharedContent.ProjectileType.Seeker)
                {
                    newShot.GetNearestEnemyTarget(scene);
                }
                newShot.LayerDepth = this.LayerDepth + 0.001f;

                // Each shot costs EnergyUse, plus 75% more with EMP weapons, and this is charged
                // only after a shot has actually spawned.
                owner.Energy -= Attributes.EnergyUse;
                if (owner.HasEmpWeapons)
                    owner.Energy -= Attributes.EnergyUse * 0.75f;

                // Restarts the reload countdown and clears isFiring, so a later shot needs
                // isFiring set again.
                waitTime = currentReloadTime;
                isFiring = false;

                float layerVolume = 0.75f;

                // Player shots play at 0.7 and others at 0.5; laser spit sounds lower this to 0.2
                // below.
                if (owner == scene.Player.Ship)
                {
                    layerVolume = 0.7f;
                }
                else
                {
                    layerVolume = 0.5f;
                }
                float muzzleFlashScale = 1;
                if (Attributes.ProjectileType == SharedContent.ProjectileType.Rocket)
                {
                    muzzleFlashScale = 3;
                }

                // When the game runs slowly, ships of Medium size or smaller skip their muzzle
                // flash.
                if (owner.Attributes.SizeType > SharedContent.ShipSizeType.Medium || (!scene.GameTime.IsRunningSlowly))
                {

                    // Flame weapons get no muzzle flash; enemy flashes are pink and all others
                    // white.
                    if (!Attributes.ProjectileFileName.Contains("Fire"))

                    {
                        if (owner.Type == EntityType.ENEMY_TYPE)
                        {
                            scene.AddMuzzleFlash(newShot.K.position, (owner.Attributes.Scale * muzzleFlashScale), this,
                                                 Color.Pink);
                        }
                        else {
                            scene.AddMuzzleFlash(newShot.K.position, (owner.Attributes.Scale * muzzleFlashScale), this,
                                                 Color.White);
                        }
                    }
                }

                if (Attributes.ProjectileType == SharedContent.ProjectileType.Laser)
                {
                    if (Attributes.ProjectileFileName.Contains("Rail"))
                    {
                        if (owner.Type == EntityType.ENEMY_TYPE)
                        {
                            scene.AudioManager.PlaySound("Rail", layerVolume,
                                                         -0.25f, Scene.camera, K.position);
                        }
                        else
                        {
                            scene.AudioManager.PlaySound("Rail", layerVolume,
                                                         0, Scene.camera, K.position);
                        }
                    }
                    else
                    {
                        // Enemy sounds use a pitch of -0.25, which sets them apart from player
                        // weapons of the same kind.
                        layerVolume = 0.2f;
                        if (owner.Type == EntityType.ENEMY_TYPE)
                        {
                            scene.AudioManager.PlaySound("SpitLaser", layerVolume,
                                                         -0.25f, Scene.camera, K.position);
                        }
                        else if (!Attributes.ProjectileFileName.Contains("Fire"))
                        {

                            scene.AudioManager.PlaySound("SpitLaser", layerVolume,
                                                         0, Scene.camera, K.position);
                        }
                        else if (beamSoundEffectIndex < 0)
                        {
                            // A flame weapon starts one looping sound and keeps it through later
                            // shots; Update stops it when firing ends.
                            beamSoundEffectIndex = scene.AudioManager.PlaySoundLooped("Flames", 0.85f,
                                0, Scene.camera, K.position);
                        }
                    }
                }

                if (Attributes.ProjectileType == SharedContent.ProjectileType.Rocket)
                {
                    if (owner.Type == EntityType.ENEMY_TYPE)
                    {
                        scene.AudioManager.PlaySound("RocketLaunch", layerVolume,
                                                     -0.25f, Scene.camera, K.position);
                    }
                    else
                    {
                        scene.AudioManager.PlaySound("RocketLaunch", layerVolume,
                                                     0, Scene.camera, K.position);
                    }
                }

                if (Attributes.ProjectileType == SharedContent.ProjectileType.Seeker)
                {
                    if (owner.Type == EntityType.ENEMY_TYPE)
                    {
                        scene.AudioManager.PlaySound("Seeker", layerVolume,
                                                     -0.25f, Scene.camera, K.position);
                    }
                    else
                    {
                        scene.AudioManager.PlaySound("Seeker", layerVolume,
                                                     0, Scene.camera, K.position);
                    }
                }
            }
            else if (beam == null || beam.Removable) 
            {
                // An overheated weapon cannot start a new beam until Update lets the heat fall
                // below zero.
                if (!beamOverHeated)
                {
                    float aimAngle = (Attributes.WeaponType == SharedContent.WeaponType.Fixed
                                          ? owner.K.orientation
                                          : K.orientation);
                    beam = scene.AddProjectile(owner.Type, owner.NetType, owner.PoolID,owner.NetworkID,indexPosition, Attributes);
                    if (beam == null)
                        return;

                    beam.LoadContent(Attributes.ProjectileFileName);
                    // Turret beams are layered over the weapon and fixed beams under it, matching
                    // the depths chosen in LoadContent.
                    if (Attributes.WeaponType != SharedContent.WeaponType.Fixed)
                    {
                        beam.LayerDepth = LayerDepth + 0.025F;
                    }
                    else
                    {
                        beam.LayerDepth = this.LayerDepth - 0.01f;
                    }
                    beam.AddMultiplier(Attributes.DamageMultiplier * owner.DamageAmplifier);
                    // Turret beams start 50 scaled units out along the aim; fixed beams start at
                    // the mount point itself.
                    if (Attributes.WeaponType == SharedContent.WeaponType.Turret)
                    {
                        Vector2 direction = AngleHelper.ToVector(aimAngle);
                        beam.K.position = this.K.position + direction * 50f * this.scale;
                    }
                    else
                    {
                        beam.K.position = this.K.position;
                    }
                    beam.K.orientation = aimAngle;
                    beam.HasEmpEffect = owner.HasEmpWeapons;
                    beam.DamageType = Attributes.DamageType;
                    if (beam.DamageType >= SharedContent.DamageType.Energy)
                        beam.Color = Color.Purple;
                    // The hum only starts if no loop is active, so beam restarts do not stack
                    // sounds.
                    if (beamSoundEffectIndex < 0)
                    {
                        beamSoundEffectIndex = scene.AudioManager.PlaySoundLooped("Beam", 0.18f,
                            0,Scene.camera,K.position );
                    }

                    // The flash only appears when the owner holds more than ten times the energy
                    // cost, so a beam started on low energy gets none.
                    if (owner.Energy > Attributes.EnergyUse*10)
                    {
                        if (owner.Type == EntityType.ENEMY_TYPE)
                        {
                            beamFlash = scene.AddBeamFlash(beam.K.position, owner.Attributes.Scale, this, Color.Pink);
                        }
                        else {
                            beamFlash = scene.AddBeamFlash(beam.K.position, owner.Attributes.Scale, this, Color.White);
                        }
                    }
                }
            }
        }
    }
}
