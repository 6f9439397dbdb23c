/*
 * Turns the local player's controller input into ship control each frame and runs the interactions
 * around it: steering and thrust, gun and turret fire, auto-targeting, repairs and turret upgrades
 * near the base ship, docking, camera framing and triggered abilities. Update reads
 * XInputHelper.XGamePad.CurrentStatus once per call, counts down several millisecond timers, then
 * drives the ship, looped sounds, notifications and the shared Scene. Repairs of the base ship and
 * of the allied station share one cooldown. The base ship's repair price doubles with each repair
 * counted in survivalRepairs, including those applied through RemoteRepairAbaddon. Network packets
 * are written only when scene.NetworkSession is non-null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FunGame
{
    /// <summary>
    /// Keeps the millisecond timers, looped-sound handles and target state between Update calls;
    /// one instance works on the assigned ship and reaches everything else through the Scene passed
    /// to the constructor.
    /// </summary>
    public class Player
    {
        const float ArmorRepairPerFrame = 12.5f;
        const int ArmorRepairCost = 10;
        /// <summary>
        /// Cooldown in milliseconds set after a base-ship or allied-station repair; both repair
        /// paths check survivalRepairDelay against it.
        /// </summary>
        const int survivalRepairTime = 3000;      
        /// <summary>
        /// Base price of a base-ship repair; SurvivalRepairCost doubles it once for each earlier
        /// repair.
        /// </summary>
        private int survivalRepairCost = 10000;
        /// <summary>
        /// Flat price of an allied-station repair; unlike the base-ship price it never grows.
        /// </summary>
        const int AlliedBaseRepairCost = 30000;
        /// <summary>
        /// A speed burst lasts until currentSpeedBurstTime passes this many ms; during it velocity
        /// is the captured facing vector times speedBurstSpeed.
        /// </summary>
        const int speedBurstTime = 750;
        const int speedBurstSpeed = 150;
        /// <summary>
        /// Invulnerability lasts invulnTime ms; the cooldown is reset at activation but only counts
        /// down after invulnerability ends.
        /// </summary>
        public const int invulnTime = 5000;
        public const int invulnCDTime = 5000;

        /// <summary>
        /// Both counters start full, so even before the first activation the cooldown must run
        /// below zero (about 5000 ms with the ship alive and not invulnerable) before
        /// invulnerability can be used.
        /// </summary>
        public int currentInvulnTime = invulnTime;
        public int currentInvulnCDTime = invulnCDTime;

        /// <summary>
        /// Minimum spacing between two repels, enforced through currentRepelTime.
        /// </summary>
        const int repelTime = 500;
        /// <summary>
        /// Length of the window after UnPause in which the dock input is ignored.
        /// </summary>
        const int unPauseTime = 1000;

        /// <summary>
        /// Value SelfDestructTime is set to after a self-destruct; while it is positive the camera
        /// keeps following the ship instead of moving to the base.
        /// </summary>
        const int SelfDestructDelay = 1000;

        Queue<Ship> previousTargets;

        Ship ship;
        Ship currentTarget;
        Scene scene;

        /// <summary>
        /// Counts down in Update; a repair of either base is allowed only when it is zero or below.
        /// </summary>
        int survivalRepairDelay = 0;
        bool radarOn = false;
        public bool sensorAmplifier = false;
        /// <summary>
        /// Milliseconds elapsed in the running speed burst; reset to 0 when the burst ends.
        /// </summary>
        int currentSpeedBurstTime =0;
        /// <summary>
        /// Facing direction captured when the burst starts, so turning during the burst does not
        /// change its path.
        /// </summary>
        Vector2 currentSpeedBurstVector;
        int currentRepelTime = 0;
        int currentUnPauseTime = 0;

        /// <summary>
        /// Handles returned by PlaySoundLooped; -1 means no loop is playing, and every stop resets
        /// the handle to -1 so a new loop can start later.
        /// </summary>
        int engineSoundEffectIndex = -1;
        int afterBurnerSoundEffectIndex = -1;
        int abaddonRepairSoundEffectIndex = -1;

        /// <summary>
        /// Count of base-ship repairs, local or remote; the exponent in SurvivalRepairCost.
        /// </summary>
        int survivalRepairs = 0;
        /// <summary>
        /// Cost the repair strings were last built with; starting at 0 makes the first Update build
        /// them.
        /// </summary>
        int previousSurvivalCost = 0;
        public string abaddonRepairString;
        public string abaddonCantRepairString;

        /// <summary>
        /// Remaining ms of the self-destruct camera hold; Update counts it down to zero or slightly
        /// below.
        /// </summary>
        public int SelfDestructTime = 0;

        /// <summary>
        /// One label per base turret, built in the constructor; an empty label means the turret is
        /// already at max level and its hint is not shown.
        /// </summary>
        public string[] turretDisplayStrings = new string[10];
        /// <summary>
        /// The getter logs to the console and throws ArgumentException when no ship is assigned;
        /// Ship2 returns the same field without that check.
        /// </summary>
        public Ship Ship
        {
            get
            {
                if (ship == null)
                {
                    Console.WriteLine("Attempting to obtain null player ship from Player");
                    throw new ArgumentException("Attempting to obtain null player ship from Player");
                }
                return ship;
            }
            set
            {
                ship = value;
            }
        }

        /// <summary>
        /// Returns the field unchecked, so it can be null where Ship would throw.
        /// </summary>
        public Ship Ship2
        {
            get
            {
                return ship;
            }
        }
        
        public bool IsRepairable
        {
            get
            {
                // Same cash, armor and cooldown tests as RepairAbaddonHull but without the
                // trigger-system check, so true here does not promise that a repair will go
                // through.
                return (scene.LocalPlayerData.CurrentCash >= SurvivalRepairCost) && (scene.PlayerBase.Ship.Armor < scene.PlayerBase.Ship.MaxArmor) && (survivalRepairDelay <= 0);
            }
        }

        /// <summary>
        /// Milliseconds left of the new-gunner hint; set to 4000 when a gunner index appears.
        /// </summary>
        private int gunnerStickTime = 0;
        /// <summary>
        /// Set while the player lacks camera control; when control returns it makes the camera pan
        /// back to a ship more than 800 units away instead of jumping there.
        /// </summary>
        private bool EndCameraControl = false;
        public bool MiniRadarOn = true;

        public bool RadarOn
        {
            get
            {
                return radarOn;
            }
            set
            {
                radarOn = value;
            }
        }

        public Ship CurrentTarget
        {
            get
            {
                return currentTarget;
            }
            set
            {
                currentTarget = value;
            }
        }

        public int SurvivalRepairCost
        {
            get
            {
                // Price doubles with each repair: survivalRepairs 0, 1, 2 give 10000, 20000,
                // 40000.
                return ((int)Math.Pow(2, survivalRepairs) * survivalRepairCost);
            }
        }

        public int SurvivalRepairs
        {
            get
            {
                return survivalRepairs;
            }
            set
            {
                survivalRepairs = value;
            }
        }
        /// <summary>
        /// Last frame's gunner index, compared in Update to detect a newly assigned gunner.
        /// </summary>
        private PlayerIndex? previousGunnerValue = null;

        /// <summary>
        /// Needs scene.LocalGameData.AbaddonTurretInfo to have at least as many entries as
        /// turretDisplayStrings (ten). The ship is not set here, so Ship must be assigned before
        /// the first Update.
        /// </summary>
        public Player(Scene _scene)
        {            
            this.scene = _scene;

            this.currentTarget = null;
            previousTargets = new Queue<Ship>();
            // Seeded from the current input so a gunner already present at construction does not
            // trigger the new-gunner chime and hint.
            previousGunnerValue = XInputHelper.XGamePad.CurrentStatus.gunnerIndex;
            // The radar view starts on in sessions with more than one gamer.
            if (scene.NetworkSession != null && scene.NetworkSession.AllGamers.Count > 1)
            {
                radarOn = true;
            }
            
            for (var i=0; i<turretDisplayStrings.Length; i++)
            {
                if (scene.LocalGameData.AbaddonTurretInfo[i].RepairLevel < scene.LocalGameData.MaxTurretLevel())
                {
                    // A turret at level 0 is offered as a repair, higher levels as an upgrade; the
                    // price shown is AbaddonTurretPrices indexed by the current level, so a
                    // level-0 turret shows the first price.
                    string upgradeString = scene.LocalGameData.AbaddonTurretInfo[i].RepairLevel == 0 ? "Repair" : "Upgrade";
                    turretDisplayStrings[i] = ":" + upgradeString + " Turret " + i + " (" + GameData.AbaddonTurretPrices[scene.LocalGameData.AbaddonTurretInfo[i].RepairLevel] + ")";
                }
                else
                {
                    turretDisplayStrings[i] = "";
                }
            }
        }

        /// <summary>
        /// Starts the one-second window in which Update ignores the dock input.
        /// </summary>
        public void UnPause()
        {
            currentUnPauseTime = unPauseTime;
        }

        /// <summary>
        /// Runs once per frame. Order matters: timers count down first, then movement, firing,
        /// targeting, the near-base tests that both repair and docking read, camera, abilities,
        /// boundary clamping, and last the energy drain, speed burst and invulnerability timers.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Elapsed time truncated to whole milliseconds; every timer in this class counts in
            // ms.
            int elapsedTime = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            InputStatus inputStatus = XInputHelper.XGamePad.CurrentStatus;
            Ship abaddon = scene.PlayerBase.Ship;

            // Each timer counts down only while positive, so it stops at zero or slightly below
            // instead of drifting further.
            if (survivalRepairDelay > 0)
            {
                survivalRepairDelay -= elapsedTime;
            }

            if (SelfDestructTime > 0)
            {
                SelfDestructTime -= elapsedTime;
            }

            if (currentRepelTime > 0)
            {
                currentRepelTime -= elapsedTime;
            }

            if (currentUnPauseTime > 0)
            {
                currentUnPauseTime -= elapsedTime;
            }

            if (gunnerStickTime > 0)
            {
                gunnerStickTime -= elapsedTime;
                // The notification is re-added every frame while the timer runs, keeping the hint
                // up for about four seconds.
                scene.controllerInfoGui.AddNotification(":gunner turret fire direction.", ControllerInfoType.NewGunner, Color.White, scene.Time);
            }

            // Only a change to a non-null gunner starts the hint; a gunner leaving (the value
            // turning null) just updates previousGunnerValue.
            if (previousGunnerValue != inputStatus.gunnerIndex)
            {
                if (inputStatus.gunnerIndex != null)
                {
                    gunnerStickTime = 4000;
                    scene.AudioManager.PlaySound("Chime2");
                }
            }
            previousGunnerValue = inputStatus.gunnerIndex;

            // Afterburner is forced on at the start of every update, so the thrust multiplier
            // below is doubled and the afterburner loop is the one chosen.
            ship.Afterburner = true;
            if (!scene.PlayerDocked)
            {
                // Without RotateToTarget input the angular steering is cleared so the ship stops
                // turning.
                if (inputStatus.RotateToTarget)
                {
                    //Rotate With Right Stick
                    if (inputStatus.CurrentMovementType != MovementType.SingleAxisRotation)
                    {
                        // In the stick modes steering turns the ship toward the stick angle, and
                        // InputOrientation records that angle.
                        Steering.GetFaceSteering(ship, inputStatus.TargetOrientation);
                        ship.InputOrientation = inputStatus.TargetOrientation;
                    }
                    else
                    {
                        //Rotate With Left/Right Triggers
                        ship.K.rotation = ship.RotationSpeed * inputStatus.RotationMagnitude;
                    }
                }
                else
                {
                    ship.CurrentSteering.angular = 0;
                }

                //Thrust With Left Stick
                if (inputStatus.CurrentMovementType == MovementType.PointAndThrust)
                {
                    // Point-and-thrust pushes along the left-stick angle no matter where the ship
                    // faces.
                    ship.CurrentSteering.linear = AngleHelper.ToVector(inputStatus.ThrustDirection);
                }
                //Thrust With Ship Orientation
                else
                {
                    // In the other modes thrust follows the ship's current heading.
                    ship.CurrentSteering.linear = AngleHelper.ToVector(ship.K.orientation);
                }

                // Cutting engines zeroes thrust, which also lets the checks below stop the looped
                // sounds.
                if (inputStatus.CutEngines)
                {
                    ship.CurrentSteering.linear = Vector2.Zero;
                }
                else
                {
                    // Direction is made unit length, then scaled by stick magnitude times
                    // ThrustRatio, doubled under afterburner; e.g. magnitude 0.5 and ThrustRatio 1
                    // give length 1.
                    ship.CurrentSteering.linear.Normalize();
                    float multiplier = ship.ThrustRatio;

                    if (ship.Afterburner)
                    {
                        multiplier *= 2;
                    }
                    ship.CurrentSteering.linear *= (inputStatus.ThrustMagnitude * multiplier);
                }

                // A loop starts only with non-zero thrust and a free handle, so holding thrust
                // never stacks loops.
                if (ship.CurrentSteering.linear.LengthSquared() > 0)
                {
                    if (engineSoundEffectIndex < 0 && !ship.Afterburner)
                        engineSoundEffectIndex = scene.AudioManager.PlaySoundLooped("EngineThrust", 1.0f, 0.0f, Scene.camera, Scene.camera.K.position);

                    if (afterBurnerSoundEffectIndex < 0 && ship.Afterburner)
                        afterBurnerSoundEffectIndex = scene.AudioManager.PlaySoundLooped("Afterburner", 1.0f, 0.0f, Scene.camera, Scene.camera.K.position);                    
                }
            }
            // Runs even while docked, stopping a loop once thrust is zero or the ship is
            // removable.
            if (engineSoundEffectIndex >= 0)
            {
                if (ship.CurrentSteering.linear == Vector2.Zero || ship.Removable)
                {
                    scene.AudioManager.StopSound(engineSoundEffectIndex);
                    engineSoundEffectIndex = -1;
                }
            }
            if (afterBurnerSoundEffectIndex >= 0)
            {
                if (ship.CurrentSteering.linear == Vector2.Zero || ship.Removable)
                {
                    scene.AudioManager.StopSound(afterBurnerSoundEffectIndex);
                    afterBurnerSoundEffectIndex = -1;
                }
            }

            //Fixed Gun Firing
            ship.FixedGunsFiring = inputStatus.IsFiring;
            // Guns stop firing while warping even if the fire input is held.
            for (int i = 0; i < ship.Attributes.NumGuns; i++)
                ship.FixedGuns[i].IsFiring = inputStatus.IsFiring && !ship.IsWarping;

            //Target Selecting
            if (currentTarget == null || currentTarget.Removable)
                if (inputStatus.IsFiring || inputStatus.IsTurretFiring)
                    GetNearestTarget();

            //Turret Firing
            ship.TurretsFiring = inputStatus.IsTurretFiring && !ship.IsWarping;
            for (int i = 0; i < ship.Attributes.NumTurrets; i++)
            {
                // Every turret takes the same orientation from the input.
                ship.Turrets[i].K.orientation = inputStatus.TurretOrientation;
                ship.Turrets[i].IsFiring = inputStatus.IsTurretFiring && !ship.IsWarping;
            }
            // Turret fire on a turretless ship shows hints; the error sound plays only when the
            // first notification is accepted, i.e. AddNotification returns true.
            if (ship.TurretsFiring && ship.Attributes.NumTurrets == 0)
            {
                if (NotificationSystem.AddNotification("Use right trigger to fire!", Vector2.Zero, Color.White, false, false, scene.Time))
                {
                    
                    scene.AudioManager.PlaySound("MenuError");
                }
                NotificationSystem.AddNotification("This ship doesn't have turrets!", Vector2.Zero, Color.White, false, false, scene.Time);
            }


            // A cheap distance test against the base's collision radius comes first, then an exact
            // test against each oriented rectangle; the result drives the repair prompts and
            // docking.
            bool playerNearAbaddon = false;
            if (!abaddon.Removable && !abaddon.IsWarping && !ship.IsWarping && !ship.Removable && Vector2.Distance(ship.K.position, abaddon.K.position) < abaddon.Attributes.CollisionRadius)
            {
                foreach (OrientedRectangle orientedRect in abaddon.CollisionRects)
                {
                    if (orientedRect.Contains(ship.K.position, abaddon.K.orientation))
                    {
                        playerNearAbaddon = true;
                        break;
                    }
                }
            }

            // The allied station uses only the radius test.
            bool playerNearAllyStation = false;
            if (!scene.AlliedStation.Destroyed && scene.AlliedStation.Created && !ship.IsWarping && !ship.Removable && Vector2.Distance(ship.K.position, scene.AlliedStation.Ship.K.position) < scene.AlliedStation.Ship.Attributes.CollisionRadius)
            {
                playerNearAllyStation = true;
            }

            // The repair strings are rebuilt only when the price changes, e.g. after a repair
            // moves it from 10000 to 20000.
            if (previousSurvivalCost != SurvivalRepairCost)
            {
                abaddonCantRepairString = SurvivalRepairCost + " needed to repair Abaddon!";
                abaddonRepairString = ":Repair base ship (" + SurvivalRepairCost + ").";
            }
            previousSurvivalCost = SurvivalRepairCost;

            //Can't repair stations on tutorial level 1
            if (scene.LocalGameData.GameMode != GameMode.Story || scene.LocalGameData.CurrentLevel != 1)
            {
                // Allied repair needs the station created, the player not warping or docked,
                // within the station's radius and the shared cooldown expired. With enough cash a
                // press repairs at once; when short, the red hint reuses abaddonRepairString.
                if (scene.AlliedStation != null && scene.AlliedStation.Created && !scene.Player.Ship.IsWarping && !scene.PlayerDocked)
                {
                    if (playerNearAllyStation && survivalRepairDelay <= 0)
                    {
                        if (scene.LocalPlayerData.CurrentCash >= AlliedBaseRepairCost)
                        {
                            if (inputStatus.RepairBase)
                            {
                                AlliedBaseRepair();
                            }
                        }
                        else
                        {
                            if (scene.LocalGameData.GameMode != GameMode.Tutorial)
                            {
                                scene.controllerInfoGui.AddNotification(abaddonRepairString, ControllerInfoType.RepairBase, Color.Red, scene.Time);
                            }
                            if (inputStatus.RepairBase)
                            {
                                // Shortfall shown is AlliedBaseRepairCost minus cash, e.g. 30000 -
                                // 12000 gives 18000.
                                float amountNeeded = AlliedBaseRepairCost - scene.LocalPlayerData.CurrentCash;
                                NotificationSystem.AddNotification(amountNeeded.ToString() + " more to repair station!", Vector2.Zero, Color.Yellow, false, true, scene.Time);
                                scene.AudioManager.PlaySound("MenuError");
                            }
                        }
                    }
                }
            }

            // Base-ship prompts appear only while its armor is below max; white means affordable,
            // red means not.
            if (!scene.Player.Ship.IsWarping && !scene.PlayerDocked && abaddon.Armor < abaddon.MaxArmor)
            {
                if (playerNearAbaddon && survivalRepairDelay <= 0)
                {
                    if (scene.LocalPlayerData.CurrentCash >= SurvivalRepairCost)
                    {
                        if (scene.LocalGameData.GameMode != GameMode.Tutorial)
                        {
                            scene.controllerInfoGui.AddNotification(abaddonRepairString, ControllerInfoType.RepairBase, Color.White, scene.Time);
                        }
                        if (inputStatus.RepairBase)
                        {                           
                            RepairAbaddonHull();  
                        }         
                    }
                    else
                    {
                        if (scene.LocalGameData.GameMode != GameMode.Tutorial)
                        {
                            scene.controllerInfoGui.AddNotification(abaddonRepairString, ControllerInfoType.RepairBase, Color.Red, scene.Time);
                        }
                        if (inputStatus.RepairBase)
                        {
                            // E.g. a cost of 20000 with 5000 cash shows "15000 more to repair
                            // base!".
                            NotificationSystem.AddNotification((SurvivalRepairCost - scene.LocalPlayerData.CurrentCash).ToString() + " more to repair base!", Vector2.Zero, Color.Yellow, false, true, scene.Time);
                            scene.AudioManager.PlaySound("MenuError");
                        }
                    }
                }
            }
                       

            // Docking needs the player inside the base's collision shape, the trigger system and
            // spawner to allow it, camera control, no warp and the unpause window expired.
            if (!scene.PlayerDocked)
            {
                if (playerNearAbaddon)
                {
                    if (scene.LocalGameData.GameMode != GameMode.Tutorial)
                    {
                        if (scene.TriggerSystem.AllowDock(scene) && scene.Spawner.VersusDockingAllowed)
                        {
                            scene.controllerInfoGui.AddNotification(":Dock with base ship.", ControllerInfoType.Docking, Color.White, scene.Time);
                        }
                    }

                    if (inputStatus.Dock && scene.TriggerSystem.AllowDock(scene) && scene.Spawner.VersusDockingAllowed && Scene.camera.PlayerHasControl && !scene.Player.Ship.IsWarping && currentUnPauseTime <= 0)
                    {
                        // On docking, beams are removed, the HUD turned off, all three looped
                        // sounds stopped and their handles reset, and vibration shut off when a
                        // connected pad has rumble enabled.
                        scene.PlayerDocked = true;
                        scene.Player.Ship.RemovePossibleBeams();
                        scene.MainHud.TurnAllOff();

                        if (abaddonRepairSoundEffectIndex >= 0)
                        {
                            scene.AudioManager.StopSound(abaddonRepairSoundEffectIndex);
                            abaddonRepairSoundEffectIndex = -1;
                        }
                        if (afterBurnerSoundEffectIndex >= 0)
                        {
                            scene.AudioManager.StopSound(afterBurnerSoundEffectIndex);
                            afterBurnerSoundEffectIndex = -1;
                        }
                        if (engineSoundEffectIndex >= 0)
                        {
                            scene.AudioManager.StopSound(engineSoundEffectIndex);
                            engineSoundEffectIndex = -1;
                        }
                        if (GamePad.GetState(scene.ControllingPlayer).IsConnected && scene.LocalPlayerData.ControllerRumble)
                        {
                            scene.VibrateManager.ShutOffAllVibration();
                        }
                    }
                    // Pressing dock after the spawner has closed docking gives an error sound and
                    // message instead.
                    if (inputStatus.Dock && scene.TriggerSystem.AllowDock(scene) && !scene.Spawner.VersusDockingAllowed)
                    {
                        scene.AudioManager.PlaySound("MenuError");
                        NotificationSystem.AddNotification("Docking phase has ended!", Vector2.Zero, Color.White, false, false, scene.Time);
                    }
                }
            }

            // Turret upgrades use only the radius test around the base, plus a 300-unit distance
            // to the specific turret.
            if (!ship.IsWarping && !ship.Removable && !scene.PlayerDocked && !abaddon.Removable && !abaddon.IsWarping && Vector2.Distance(ship.K.position, abaddon.K.position) < abaddon.Attributes.CollisionRadius)
            {
                for (int i = 0; i < scene.LocalGameData.AbaddonTurretInfo.Length; i++)
                {
                    // Turret i is offered when below max level, within 300 units and affordable at
                    // its current level's price.
                    if (scene.LocalGameData.AbaddonTurretInfo[i].RepairLevel < scene.LocalGameData.MaxTurretLevel() && Vector2.Distance(ship.K.position, abaddon.Turrets[i].K.position) < 300 && scene.LocalPlayerData.CurrentCash >= GameData.AbaddonTurretPrices[scene.LocalGameData.AbaddonTurretInfo[i].RepairLevel])
                    {
                        if(turretDisplayStrings[i] != "" && scene.LocalGameData.GameMode!=GameMode.Tutorial)
                        {
                            scene.controllerInfoGui.AddNotification(turretDisplayStrings[i], ControllerInfoType.RepairTurret, Color.White, i);
                        }
                        if (inputStatus.RepairTurret)
                        {
                            if (scene.TriggerSystem.AllowTurretRepair(scene))
                            {
                                // Cost is read before UpgradeTurret so the packet carries the
                                // price at the level the turret had when the input arrived.
                                int cost = GameData.AbaddonTurretPrices[scene.LocalGameData.AbaddonTurretInfo[i].RepairLevel];
                                scene.UpgradeTurret(i, ship, true, 0);
                                if (scene.NetworkSession != null)
                                {
                                    scene.WriteTurretRepairPacket(i, cost);
                                }
                            }
                        }
                    }
                }
            }

            // Toggles each time SensorToggle reports true; the flag halves the camera's target
            // zoom and sets ZoomedIn.
            if (inputStatus.SensorToggle && !ship.Removable && Scene.camera.PlayerHasControl)
            {
                if (sensorAmplifier)
                {
                    sensorAmplifier = false;
                    NotificationSystem.AddNotification("Sensor Amplifier de-activated.", Vector2.Zero, Color.Cyan, false, true, scene.Time);
                    scene.AudioManager.PlaySound("BeepOff", 0.8f); 
                }
                else
                {
                    sensorAmplifier = true;
                    NotificationSystem.AddNotification("Sensor Amplifier activated.", Vector2.Zero, Color.Cyan, false, true, scene.Time);
                    scene.AudioManager.PlaySound("BeepOn", 0.8f); 
                }
            }                

            ship.ZoomedIn = !sensorAmplifier;

            // Practice mode only, host or offline: the next/previous inputs cycle the spawned ship
            // type through six entries; 5 + 1 wraps to 0 and 0 - 1 wraps to 5.
            if (inputStatus.NextTarget && scene.LocalGameData.GameMode == GameMode.Practice)
            {
                if (scene.NetworkSession == null || scene.NetworkSession.IsHost)
                {
                    scene.Spawner.PracticeShips += 1;
                    scene.Spawner.PracticeShips = scene.Spawner.PracticeShips % 6;
                    NotificationSystem.AddNotification("Now spawning: " + LevelManager.PracticeShipStringArray[scene.Spawner.PracticeShips], Vector2.Zero, Color.White, false, true, scene.Time);
                }
            }
            if (inputStatus.PreviousTarget && scene.LocalGameData.GameMode == GameMode.Practice)
            {
                if (scene.NetworkSession == null || scene.NetworkSession.IsHost)
                {
                    scene.Spawner.PracticeShips -= 1;
                    if (scene.Spawner.PracticeShips < 0)
                        scene.Spawner.PracticeShips = 5;
                    NotificationSystem.AddNotification("Now spawning: " + LevelManager.PracticeShipStringArray[scene.Spawner.PracticeShips], Vector2.Zero, Color.White, false, true, scene.Time);
                }
            }                

            if (Scene.camera.PlayerHasControl)
            {
                // Opening shot while scene.Time is below 4: zoom fixed at 0.1 on the enemy
                // station, then after 3 a pan to the base unless the station is destroyed.
                if (scene.EnemyStation != null && scene.EnemyStation.IsCreated && scene.Time < 4)
                {
                    Scene.camera.zoom = 0.1f;
                    if (scene.Time > 3 && !scene.EnemyStation.IsDestroyed())
                    {
                        Scene.camera.SetTargetPosition(scene.PlayerBase.Ship.K.position, 400f);
                    }
                    else
                    {
                        Scene.camera.K.position = scene.EnemyStation.Position;
                    }
                }
                else if (!radarOn)
                {
                    // When the ship is gone (after any self-destruct hold) or docked, the camera
                    // goes to the base, else to the first friendly ship, else it stops moving.
                    if ((ship.Removable && SelfDestructTime <= 0) || scene.PlayerDocked)
                    {
                        if (!scene.PlayerBase.Destroyed)
                        {
                            Scene.camera.SetTargetZoom(0.06f);
                            Scene.camera.SetTargetPosition(scene.PlayerBase.Ship.K.position, 400f);
                        }
                        else if (scene.FriendlyShips.Count > 0)
                        {
                            Scene.camera.SetTargetPosition(scene.FriendlyShips[0].K.position, 400f);
                        }
                        else
                        {
                            Scene.camera.K.velocity = Vector2.Zero;
                            Scene.camera.K.acceleration = Vector2.Zero;
                        }
                    }
                    else
                    {
                        // Zoom shrinks with ship size type: 0.2 / ((int)SizeType + 1), so size
                        // type 1 gives 0.1, halved to 0.05 with the sensor amplifier.
                        float targetZoom = 0.2f / ((int)scene.LocalPlayerData.CurrentShipAttributes.SizeType + 1);
                        if (sensorAmplifier)
                        {
                            targetZoom /= 2f;
                        }
                        Scene.camera.SetTargetZoom(targetZoom);
                        // Pans back if control just returned and the camera is over 800 units
                        // away; otherwise it locks onto the ship and clears the flag.
                        if (Vector2.Distance(Scene.camera.K.position, ship.K.position) > 800f && EndCameraControl)
                        {
                            Scene.camera.SetTargetPosition(ship.K.position, 400f);
                        }
                        else
                        {
                            Scene.camera.K.position = ship.K.position;
                            EndCameraControl = false;
                        }
                    }
                }
                else
                {
                    // The radar view pulls far out (zoom 0.005), centered on the base or on the
                    // origin once the base is destroyed.
                    if (!scene.PlayerBase.Destroyed)
                    {
                        Scene.camera.SetTargetPosition(scene.PlayerBase.Ship.K.position, 1000f);
                    }
                    else
                    {
                        Scene.camera.SetTargetPosition(Vector2.Zero, 1000f);
                    }
                    Scene.camera.SetTargetZoom(0.005f);
                }
            }
            else
            {
                EndCameraControl = true;
            }

            // Braking is applied after this frame's thrust has been set.
            if (inputStatus.BrakeReverse)
            {
                Steering.ApplyBrake(ship);
            }

            // Both abilities can be handled in the same frame.
            if (inputStatus.LBAbility)
                UpdateAbility(scene.LocalPlayerData.Ability1);
            if (inputStatus.RBAbility)
                UpdateAbility(scene.LocalPlayerData.Ability2);


            // Keeps the ship within ±gameArea on each axis; an axis that had to be clamped also
            // loses its velocity so the ship does not keep pushing outward.
            Vector2 pushIn = Vector2.Clamp(ship.K.position, new Vector2(-scene.gameArea.X, -scene.gameArea.Y), new Vector2(scene.gameArea.X, scene.gameArea.Y));
            if (pushIn.X != ship.K.position.X)
            {
                ship.K.position.X = pushIn.X;
                ship.K.velocity.X = 0;
            }
            if (pushIn.Y != ship.K.position.Y)
            {
                ship.K.position.Y = pushIn.Y;
                ship.K.velocity.Y = 0;
            }

            
            
            if (!ship.Removable)
            {
                // EMP augmentation drains its ability cost once per Update call, not scaled by
                // elapsed time, and switches off when energy no longer exceeds that cost.
                if (ship.HasEmpWeapons)
                {
                    if (ship.Energy > Abilities.GetAbilityEnergyUse(AbilityType.EmpAugmentation))
                        ship.Energy -= Abilities.GetAbilityEnergyUse(AbilityType.EmpAugmentation);
                    else
                    {
                        scene.AudioManager.PlaySound("TurnOff");
                        NotificationSystem.AddNotification("EMP augmentation de-activated.", Vector2.Zero, Color.Cyan, false, true, scene.Time);
                        ship.HasEmpWeapons = false;
                    }
                }

                // Swaps between the afterburner and engine loops to match the Afterburner flag,
                // starting one only while there is thrust.
                if (ship.Afterburner)
                {
                    if (engineSoundEffectIndex >= 0)
                    {
                        scene.AudioManager.StopSound(engineSoundEffectIndex);
                        engineSoundEffectIndex = -1;
                    }

                    if (afterBurnerSoundEffectIndex < 0)
                    {
                        if (ship.CurrentSteering.linear.Length() > 0)
                            afterBurnerSoundEffectIndex = scene.AudioManager.PlaySoundLooped("Afterburner", 1.0f, 0.0f, Scene.camera, Scene.camera.K.position);
                    }

                }
                else
                {
                    if (afterBurnerSoundEffectIndex >= 0)
                    {
                        scene.AudioManager.StopSound(afterBurnerSoundEffectIndex);
                        afterBurnerSoundEffectIndex = -1;
                    }
                    if (engineSoundEffectIndex < 0)
                    {
                        if (ship.CurrentSteering.linear.Length() > 0)
                            engineSoundEffectIndex = scene.AudioManager.PlaySoundLooped("EngineThrust", 1.0f, 0.0f, Scene.camera, Scene.camera.K.position);
                    }
                }

                // During a burst thrust is zeroed and velocity fixed at the captured direction
                // times 150; Speed is set to 100 and restored from Attributes once the summed time
                // exceeds 750 ms.
                if (ship.SpeedBurst)
                {
                    ship.CurrentSteering.linear = Vector2.Zero;
                    ship.K.velocity = currentSpeedBurstVector * speedBurstSpeed;
                    currentSpeedBurstTime += elapsedTime;
                    ship.Speed = 100.0f;
                    if (currentSpeedBurstTime > speedBurstTime)
                    {
                        ship.SpeedBurst = false;
                        ship.Speed = ship.Attributes.Speed;
                        currentSpeedBurstTime = 0;
                    }
                }

                
                // Ends invulnerability once its timer drops below zero; the message shows only if
                // the cooldown is still positive.
                if (currentInvulnTime >= 0)
                {
                    currentInvulnTime -= elapsedTime;
                    if (currentInvulnTime < 0 && ship.IsInvulnerable)
                    {
                        ship.IsInvulnerable = false;
                        if (currentInvulnCDTime > 0)
                        {
                            NotificationSystem.AddNotification("Invulnerability de-activated: ", Vector2.Zero, Color.Cyan, false, true, scene.Time);
                            scene.AudioManager.PlaySound("TurnOff");
                        }
                    }
                }

                // The cooldown pauses while invulnerable, so after activation the ability is
                // blocked for about invulnTime + invulnCDTime = 10000 ms.
                if (currentInvulnCDTime >= 0 && !ship.IsInvulnerable)
                {
                    currentInvulnCDTime -= elapsedTime;
                }
            }
        }

        /// <summary>
        /// Applies a repair for gamer id: the same full-armor restore, repair count increase and
        /// cooldown as RepairAbaddonHull, but no local cash is taken. It needs an active
        /// NetworkSession and does nothing while the local cooldown runs.
        /// </summary>
        public void RemoteRepairAbaddon(byte id)
        {
            if (survivalRepairDelay <= 0)
            {
                survivalRepairs++;
                survivalRepairDelay = survivalRepairTime;
                scene.PlayerBase.Ship.Armor = scene.PlayerBase.Ship.MaxArmor;
                scene.AudioManager.PlaySound("CommunicationBeep", 0.75f, 0.5f, 0.0f, false);
                Microsoft.Xna.Framework.GamerServices.Gamer gamer = scene.NetworkSession.FindGamerById(id);
                string gamerTag = "a pilot.";
                // Falls back to "a pilot." when the id is not found in the session.
                if (gamer != null)
                {
                    gamerTag = gamer.Gamertag;
                }
                NotificationSystem.AddNotification(gamerTag + " repaired Abaddon!", Vector2.Zero, Color.Green, false, false, scene.Time);
                scene.PlayerBase.HasBeenRepaired = true;
                // Particles burst from the repairing player's ship, and only when that ship is
                // known.
                if (scene.NetworkShips.DoesPlayerShipExist(id))
                {
                    for (int i = 0; i < 250; i++)
                    {
                        Vector2 particleDirection = AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi));
                        float speed = RandomMath.RandomBetween(0.0f, 4000.0f);
                        scene.RepairParticles.AddParticle(new Vector3(scene.NetworkShips.GetPlayerShip(id).K.position, 0), new Vector3(particleDirection, 0) * speed + new Vector3(scene.PlayerBase.Ship.K.velocity, 0) * 400f);
                    }
                }                
            }
        }

        /// <summary>
        /// Returns true only when the trigger system allows it and the cash, armor and cooldown
        /// checks pass; those failing plays the error sound, while a trigger refusal returns
        /// silently.
        /// </summary>
        public bool RepairAbaddonHull()
        {
            if (!scene.TriggerSystem.AllowAbaddonRepair(scene))
            {
                return false;
            }

            if (scene.LocalPlayerData.CurrentCash >= SurvivalRepairCost && scene.PlayerBase.Ship.Armor < scene.PlayerBase.Ship.MaxArmor && survivalRepairDelay <= 0)
            {

                scene.PlayerBase.Ship.Armor = scene.PlayerBase.Ship.MaxArmor;
                // The price is read before survivalRepairs is incremented, so cash, score and
                // repairCost all use the current price; e.g. after one earlier repair 20000 is
                // charged and the next will cost 40000.
                scene.LocalPlayerData.CurrentCash -= SurvivalRepairCost;
                int repairCost = SurvivalRepairCost;
                // Offline spending is recorded under id 0, online under the first local gamer's
                // id.
                if (scene.NetworkSession == null)
                    scene.LocalGameData.MultiplayerScores.AddGreenSpent(SurvivalRepairCost, 0);
                else
                    scene.LocalGameData.MultiplayerScores.AddGreenSpent(SurvivalRepairCost, scene.NetworkSession.LocalGamers[0].Id);
                
                survivalRepairs++;
                survivalRepairDelay = survivalRepairTime;
                NotificationSystem.AddNotification("Repairing Abaddon.", Vector2.Zero, Color.Green, false, false, scene.Time);
                scene.PlayerBase.HasBeenRepaired = true;

                // Marks the tutorial repair step once the tutorial defense step has been reached.
                if (scene.LocalGameData.FirstTutorialAbaddonDefense)
                {
                    scene.LocalGameData.FirstTutorialAbaddonRepair = true;
                }

                // 250 particles from the player's ship in random directions at up to 4000 speed,
                // plus 400 times the base's velocity.
                for (int i = 0; i < 250; i++)
                {
                    Vector2 particleDirection = AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi));
                    float speed = RandomMath.RandomBetween(0.0f, 4000.0f);
                    scene.RepairParticles.AddParticle(new Vector3(ship.K.position, 0), new Vector3(particleDirection, 0) * speed + new Vector3(scene.PlayerBase.Ship.K.velocity, 0) * 400f);
                }

                scene.AudioManager.PlaySound("TurretRepair", 0.5f);
                if (scene.NetworkSession != null)
                {
                    // Sends the local gamer id and the price paid.
                    scene.WriteAbaddonRepairPacket(scene.NetworkSession.LocalGamers[0].Id, repairCost);
                }
                return true;
            }
            else
                scene.AudioManager.PlaySound("MenuError", 1.0f);
            return false;
        }

        /// <summary>
        /// Restores the allied station's armor, shields and turret for a flat 30000. It uses the
        /// same trigger check and cooldown as the base-ship repair but leaves survivalRepairs
        /// alone, so the base-ship price is unchanged, and nothing is sent to the network.
        /// </summary>
        public bool AlliedBaseRepair()
        {
            if (!scene.TriggerSystem.AllowAbaddonRepair(scene))
            {
                return false;
            }

            if (scene.LocalPlayerData.CurrentCash >= AlliedBaseRepairCost && survivalRepairDelay <= 0)
            {
                scene.AlliedStation.Ship.Armor = scene.AlliedStation.Ship.MaxArmor;
                scene.AlliedStation.Ship.Shields = scene.AlliedStation.Ship.MaxShield;
                scene.LocalPlayerData.CurrentCash -= AlliedBaseRepairCost;
                scene.AlliedStation.RepairTurret();
                survivalRepairDelay = survivalRepairTime;
                NotificationSystem.AddNotification("Repairing Allied Base.", Vector2.Zero, Color.Green, false, false, scene.Time);

                for (int i = 0; i < 250; i++)
                {
                    Vector2 particleDirection = AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi));
                    float speed = RandomMath.RandomBetween(0.0f, 4000.0f);
                    scene.RepairParticles.AddParticle(new Vector3(ship.K.position, 0), new Vector3(particleDirection, 0) * speed + new Vector3(scene.PlayerBase.Ship.K.velocity, 0) * 400f);
                }

                scene.AudioManager.PlaySound("TurretRepair", 0.5f);
                return true;
            }
            else
                scene.AudioManager.PlaySound("MenuError", 1.0f);

            return false;
        }


        /// <summary>
        /// Picks the closest enemy by straight-line distance, skipping ships whose attribute name
        /// is "Gate"; with no candidate the current target is kept.
        /// </summary>
        private void GetNearestTarget()
        {
            float nearestDistance = 9999999.0f;
            Ship nearestTarget = null;
            foreach (Ship enemyShip in scene.EnemyShips)
            {
                if(enemyShip.Attributes.Name != "Gate")
                {
                    Vector2 collisionVector = (ship.K.position - enemyShip.K.position);
                    float tempDistance = collisionVector.Length();
                    if (tempDistance < nearestDistance)
                    {
                        nearestDistance = tempDistance;
                        nearestTarget = enemyShip;
                    }
                }
            }

            if (nearestTarget != null)
            {
                currentTarget = nearestTarget;
            }
        }

        /// <summary>
        /// Walks the 252-slot ship pool upward from the current target's PoolID, skipping the base
        /// ship, the player and removable ships; slot 251 wraps to 0. If all 252 probes fail the
        /// target is unchanged, and with no valid target it falls back to GetNearestTarget.
        /// </summary>
        private void CycleTargetUp()
        {
            if (currentTarget == null || currentTarget.Removable)
            {
                GetNearestTarget();
                return;
            }
            int index = currentTarget.PoolID + 1;
            index = (index + 252) % 252;
            Ship temp = scene.GetShip(index);
            int timeout = 0;
            while ((temp == scene.PlayerBase.Ship || temp == ship || temp.Removable) && timeout < 252)
            {
                index++;
                index = (index + 252) % 252;
                temp = scene.GetShip(index);
                timeout++;
            }
            if (timeout != 252)
                currentTarget = temp;
        }

        /// <summary>
        /// Same walk downward; slot 0 minus one wraps to 251.
        /// </summary>
        private void CycleTargetDown()
        {
            if (currentTarget == null || currentTarget.Removable)
            {
                GetNearestTarget();
                return;
            }
            int index = currentTarget.PoolID - 1;
            index = (index + 252) % 252;
            Ship temp = scene.GetShip(index);
            int timeout = 0;
            while ((temp == scene.PlayerBase.Ship || temp == ship || temp.Removable) && timeout < 252)
            {
                index--;
                if (index < 0)
                    index = 252 - 1;
                temp = scene.GetShip(index);
                timeout++;
            }
            if (timeout != 252)
                currentTarget = temp;
        }

        /// <summary>
        /// Handles one ability per call and does nothing for a disabled ship. Each branch checks
        /// its own energy, warp and removal conditions, and most refusals give a message or the
        /// error sound.
        /// </summary>
        public void UpdateAbility(AbilityType abilityType)
        {
            if (ship.Disabled)
                return;

            if (abilityType == AbilityType.Invulnerability)
            {
                if (!ship.IsInvulnerable)
                {
                    if(!ship.Removable && !ship.IsWarping)
                    {
                        // The cooldown must be below zero, not just zero.
                        if(currentInvulnCDTime < 0)
                        {
                            // Costs half of max energy and needs strictly more than that.
                            if (ship.Energy > ship.MaxEnergy * 0.5f)
                            {
                                scene.TriggerSystem.TriggerAbility(abilityType, scene);
                                ship.Energy -= ship.MaxEnergy * 0.5f;
                                ship.IsInvulnerable = true;
                                currentInvulnTime = invulnTime;
                                currentInvulnCDTime = invulnCDTime;
                                NotificationSystem.AddNotification("5 seconds until de-activation.", Vector2.Zero, Color.Cyan, false, true, scene.Time);
                                NotificationSystem.AddNotification("Invulnerability activated:", Vector2.Zero, Color.Cyan, false, true, scene.Time);
                                scene.AudioManager.PlaySound("TurnOn");
                            }
                            else
                            {
                                NotificationSystem.AddNotification("1/2 energy required!", Vector2.Zero, Color.Yellow, false, true, scene.Time);
                                scene.AudioManager.PlaySound("MenuError");
                            }
                        }
                        else
                        {
                            // Remaining seconds are truncated and one is added, e.g. 2300 ms shows
                            // 3 and 1000 ms shows 2.
                            int seconds = (int)(currentInvulnCDTime / 1000f) + 1;

                            scene.MainHud.currentCoolDownTime = AbaddonHud.coolDownTime;
                            NotificationSystem.AddNotification("Cooldown: " + seconds + " second left.", Vector2.Zero, Color.Yellow, false, true, scene.Time);
                            scene.AudioManager.PlaySound("MenuError");
                        }                        
                    }
                }
            }

            if (abilityType == AbilityType.EmpAugmentation)
            {
                // A toggle: switching off is free, switching on only needs energy above one drain
                // step, after which Update drains that amount every frame.
                if (ship.HasEmpWeapons)
                {
                    NotificationSystem.AddNotification("E.M.P. de-activated.", Vector2.Zero, Color.Cyan, false, true, scene.Time);
                    scene.AudioManager.PlaySound("TurnOff");
                    ship.HasEmpWeapons = false;
                }
                else
                {
                    if (ship.Energy > Abilities.GetAbilityEnergyUse(AbilityType.EmpAugmentation) && !ship.Removable && !ship.IsWarping)
                    {
                        NotificationSystem.AddNotification("E.M.P. activated.", Vector2.Zero, Color.Cyan, false, true, scene.Time);
                        scene.AudioManager.PlaySound("TurnOn");
                        ship.HasEmpWeapons = true;
                    }
                }
            }

            // Ignored while a burst already runs; costs a quarter of max energy.
            if (abilityType == AbilityType.SpeedBurst && !ship.SpeedBurst)
            {
                if (ship.Energy > ship.MaxEnergy / 4.0f && !ship.IsWarping && !ship.Removable)
                {
                    ship.Energy -= ship.MaxEnergy / 4.0f;
                    currentSpeedBurstVector = AngleHelper.ToVector(ship.K.orientation);
                    ship.SpeedBurst = true;
                    scene.AudioManager.PlaySound("Burst");
                }
                else
                {
                    NotificationSystem.AddNotification("1/4 Energy Required!", Vector2.Zero, Color.Yellow, false, true, scene.Time);
                    scene.AudioManager.PlaySound("MenuError");
                }
            }

            if(abilityType == AbilityType.Repel)
            {
                // Deathmatch replaces the listed cost with a quarter of max energy. A repel fires
                // only once currentRepelTime has run out, giving at least 500 ms between repels,
                // and energy is taken only when it fires.
                float repelCost = Abilities.GetAbilityEnergyUse(AbilityType.Repel);
                if(scene.LocalGameData.GameMode == GameMode.Deathmatch)
                {
                    repelCost = ship.MaxEnergy * 0.25f;
                }
                if (ship.Energy > repelCost && !ship.Removable && !ship.IsWarping)
                {
                    if (currentRepelTime <= 0)
                    {
                        ship.Energy -= repelCost;
                        ship.Repel(scene, ship.HasEmpWeapons);
                        if (scene.NetworkSession != null)
                        {
                            scene.WriteRepelPacket(ship.HasEmpWeapons);
                        }
                        currentRepelTime = repelTime;
                    }
                }
            }

            if (abilityType == AbilityType.HolyCross)
            {
                float crossCost = Abilities.GetAbilityEnergyUse(AbilityType.HolyCross);
                // Needs a free orb in scene.OrbPool as well as energy.
                if (ship.Energy > crossCost && !ship.Removable && !ship.IsWarping && scene.OrbPool.AvailableCount > 0)
                {
                    ship.Energy -= crossCost;
                    ship.DispenseEnergyWall(scene, ship.HasEmpWeapons);
                    if (scene.NetworkSession != null)
                    {
                        scene.WriteEnergyWallPacket(ship.HasEmpWeapons);
                    }
                }
            }

            if (abilityType == AbilityType.GravityWell)
            {
                float gravWellCost = Abilities.GetAbilityEnergyUse(AbilityType.GravityWell);
                if (ship.Energy > gravWellCost && !ship.Removable && !ship.IsWarping && scene.OrbPool.AvailableCount > 0)
                {
                    // Energy is charged and the packet sent only if DispenseGravWell reports
                    // success.
                    if (ship.DispenseGravWell(scene, ship.HasEmpWeapons))
                    {
                        ship.Energy -= gravWellCost;
                        if (scene.NetworkSession != null)
                        {
                            scene.WriteGravWellPacket(ship.HasEmpWeapons);
                        }
                    }
                }
            }

            if (abilityType == AbilityType.Recall && !ship.Removable && !ship.IsWarping)
            {
                // Normally needs over half of max energy; on story level 2, before the "Recall"
                // trigger has run and after "Level1_Convo2" has, the energy test is waived, yet
                // half of max energy is still subtracted.
                if (ship.Energy > ship.MaxEnergy * 0.5f || (scene.LocalGameData.GameMode == GameMode.Story && scene.LocalGameData.CurrentLevel == 2 && !scene.TriggerSystem.TriggerExecuted("Recall") && scene.TriggerSystem.TriggerExecuted("Level1_Convo2")))
                {
                    scene.TriggerSystem.TriggerAbility(abilityType, scene);
                    ship.Energy -= ship.MaxEnergy * 0.5f;
                    if (!scene.PlayerBase.Destroyed)
                    {
                        // The ship moves only while the base survives; the warp-in particles below
                        // still spawn at the base position either way.
                        ship.Position = scene.PlayerBase.Ship.K.position;
                        ship.K.velocity = Vector2.Zero;
                    }
                    if (scene.NetworkSession != null)
                    {
                        scene.WriteRecallPacket();
                    }
                    // Particle count equals the ship's collision radius, e.g. radius 60 gives 60
                    // particles spread up to 60 units out.
                    int maxRadius = (int)ship.Attributes.CollisionRadius;
                    for (int i = 0; i < maxRadius; i++)
                    {
                        Vector2 particleDirection = AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi));
                        float distance = RandomMath.RandomBetween(0.0f, maxRadius);
                        scene.WarpInParticles.AddParticle(new Vector3(scene.PlayerBase.Ship.K.position, 0) + new Vector3(particleDirection, 0) * distance, new Vector3(particleDirection, 0) * 20f * distance);
                    }
                }
                else
                {
                    NotificationSystem.AddNotification("1/2 Energy Required!", Vector2.Zero, Color.Yellow, false, true, scene.Time);
                    scene.AudioManager.PlaySound("MenuError");
                }
            }

            // Sets armor below zero, then adds a shockwave of radius four times the collision
            // radius and strength (MaxArmor / 4 + Energy) × 1.2, e.g. MaxArmor 400 and Energy 100
            // give 240; SelfDestructTime keeps the camera on the ship for 1000 ms before it moves
            // to the base.
            if(abilityType == AbilityType.SelfDestruct && ship.Energy > Abilities.GetAbilityEnergyUse(AbilityType.SelfDestruct) && !ship.Removable && !ship.IsWarping)
            {
                ship.Armor = -1.0f;
                scene.AddShockwave(ship.K.position, ship.Attributes.CollisionRadius * 4, (ship.MaxArmor / 4f
                 + ship.Energy) * 1.2f, EntityType.PLAYER_TYPE, NetworkEntityType.PlayerType, ship.NetworkID, Color.LightBlue, true, ship.HasEmpWeapons);
                SelfDestructTime = SelfDestructDelay;
                ship.Repel(scene, true);
                if (scene.NetworkSession != null)
                {
                    scene.WriteRepelPacket(true);
                }

            }
        }            
    }
}
