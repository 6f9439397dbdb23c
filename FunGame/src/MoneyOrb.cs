/*
 * An Entity that becomes a money orb, a power orb, an energy wall or a gravity well, depending on
 * which Initialize method is called. Each Initialize method resets lifeTime and sets
 * lifeExpectancy. Update ages the orb, removes it once that time passes, fades it in and out and
 * then runs the behaviour for its type. A money orb is pulled to the local player's ship and pays
 * out on contact. A power orb goes into the local player's inventory on contact. A wall damages
 * the nearest ship its cross touches, and a well pulls ships in before it explodes. Draw handles
 * walls itself and leaves the other types to the base class.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using SharedContent;

namespace FunGame
{
	public class MoneyOrb : Entity
	{
		/// <summary>
		/// Milliseconds for the fade-in at the start and the fade-out at the end. It is also the
		/// time a wall takes to grow to full length.
		/// </summary>
		const int phaseTime = 1000;
		int cash = 100;
		OrbType orbType;
		int lifeTime;
		/// <summary>
		/// Every Initialize method overwrites this: 30000 ms for money, 60000 for power orbs and
		/// walls, 3000 for gravity wells.
		/// </summary>
		int lifeExpectancy = 30000;
		/// <summary>
		/// Full length of an energy wall's arms; for a gravity well it is the pull radius instead.
		/// </summary>
		float wallLength;
		/// <summary>
		/// Lowered by each damaging hit and by SubtractWallEnergy. The wall is removed once it
		/// drops below zero, and energy/maxEnergy sets its alpha.
		/// </summary>
		float energy;
		float maxEnergy;
		/// <summary>
		/// Distance within which a money orb is pulled toward the local player's ship.
		/// </summary>
		float gravityRadius = 1750;
		PowerOrb powerOrb = null;
		EntityType ownerType;
		NetworkEntityType ownerNetType;
		int ownerNetID;

		/// <summary>
		/// Scratch list reused across frames for networked ship targets; it is cleared before each
		/// fill.
		/// </summary>
		List<Ship> newShipList = new List<Ship>(10);

		public int Cash
		{
			get { return cash; }
			set { cash = value; }
		}
		public OrbType OrbType
		{
			get { return orbType; }
		}
		public EntityType OwnerType
		{
			get { return ownerType; }
		}
		public NetworkEntityType OwnerNetType
		{
			get { return ownerNetType; }
		}
		public int OwnerNetID
		{
			get { return ownerNetID; }
		}
		/// <summary>
		/// Grows linearly for the first phaseTime ms and then stays capped, e.g. lifeTime 250 with
		/// wallLength 800 gives 0.25 * 800 = 200.
		/// </summary>
		public float CurrentWallLength
		{
			get 
			{
				float percent = (float)lifeTime / (float)phaseTime;
				if (percent > 1)
					percent = 1;
				return wallLength * percent;
			}
		}

		public MoneyOrb()
		{
			// Update writes the money-orb pull into this steering's linear value and zeroes it
			// when there is no pull.
			CurrentSteering = new StaticSteering();
			glowAmount = 1;
		}
		public void InitializeMoneyOrb(int _cash, Scene scene)
		{
			// Initialize runs first so a reused orb starts clean, and the fields set after it
			// override any defaults.
			Initialize ();
			cash = _cash;
			scale = .5f;
			glowAmount = 0;
			color = new Color (0, 255, 0);
			lifeTime = 0;
			LoadContent ("images\\greenmatter");
			orbType = OrbType.Money;
			lifeExpectancy = 30000;
		}
		public void InitializePowerOrb(PowerOrbTypes type, PowerOrbLevels level, Scene scene)
		{
			Initialize ();
			cash = 0;
			scale = 1.6f;
			glowAmount = .5f;
			lifeTime = 0;
			LoadContent ("images\\PowerOrb" + (int)level);
			// The attributes asset is chosen by the type's name, the level comes from the
			// argument, and the sprite is chosen by the level's number.
			powerOrb = new PowerOrb(Scene.content.Load<PowerOrbAttributes>("PowerOrbs\\" + type.ToString()));
			powerOrb.Attributes.Level = level;
			color = powerOrb.Attributes.Color;
			orbType = OrbType.PowerUp;
			lifeExpectancy = 60000;
		}
		public void InitializeEnergyWall(float energy, float length, Scene scene, EntityType ownerType, NetworkEntityType ownerNetType, int ownerNetId)
		{
			Initialize ();
			cash = 0;
			lifeTime = 0;
			sprite = ProjectileTextures.GetTexture("Images\\line4");
			SetOrigin ();
			scale = 2.5f;
			color = Color.White;
			orbType = OrbType.EnergyWall;
			lifeExpectancy = 60000;
			wallLength = length;
			this.energy = energy;
			maxEnergy = energy;
			ownerNetID = ownerNetId;
			this.ownerNetType = ownerNetType;
			this.ownerType = ownerType;
			// A depth offset per owner keeps walls of different owners apart, e.g. ownerNetId 2
			// gives 0.99902. The generator drawn in Draw sits 0.00001 above the wall.
			layerDepth = 0.999f + .00001f * ownerNetId;
		}
		public void InitializeGravityWell(float energy, float radius, Scene scene, EntityType ownerType, NetworkEntityType ownerNetType, int ownerNetId)
		{
			Initialize ();
			cash = 0;
			lifeTime = 0;
			LoadContent ("blank");
			scale = 4;
			color = Color.White;
			orbType = OrbType.GravityWell;
			// When a well's 3000 ms run out, Update adds splash damage and a shockwave at its
			// position.
			lifeExpectancy = 3000;
			wallLength = radius;
			this.energy = energy;
			maxEnergy = energy;
			ownerNetID = ownerNetId;
			this.ownerNetType = ownerNetType;
			this.ownerType = ownerType;
		}
		public override void Draw(SpriteBatch spriteBatch, Vector2 camPos)
		{
			if (orbType != OrbType.EnergyWall)
            {
                base.Draw(spriteBatch, camPos);
                return;
            }
            
            // The source slice widens from the centre of a 512-pixel texture: at percent 0.5 it
            // starts at x 128 with width 256, and origin x 128 keeps it centred. The second draw
            // is turned 90 degrees, so the two beams form the same cross that CheckWallCollision
            // tests.
            float percent = (float)lifeTime / (float)phaseTime;
			if (percent > 1)
				percent = 1;
			Rectangle drawRect = new Rectangle((int)K.position.X - (int)camPos.X, (int)K.position.Y - (int)camPos.Y, (int)(wallLength * percent), (int)wallLength);
			Rectangle sourceRectangle = new Rectangle(256 - (int)(256 * percent), 0, (int)(512 * percent), 512);
			origin = new Vector2((int)(256 * percent), 256);
			if (sprite != null)
			{
				// The radius is 690 plus half the scaled, zoomed sprite width, divided by zoom.
				// The wall is skipped when K.position is farther than this from camPos.
				float radius = (690 + sprite.Width * scale * Scene.camera.zoom * .5f) / Scene.camera.zoom;
				if (Vector2.DistanceSquared(K.position, camPos) < radius * radius)
				{
					spriteBatch.Draw(sprite, drawRect, sourceRectangle, color, K.orientation, origin, SpriteEffects.None, layerDepth);
					sourceRectangle = new Rectangle(256 - (int)(256 * percent), 0, (int)(512 * percent), 512);
					
					spriteBatch.Draw(sprite, drawRect, sourceRectangle, color, K.orientation + (float)(Math.PI/2), origin, SpriteEffects.None, layerDepth);
					Texture2D generator = ProjectileTextures.GetTexture("Images\\BeamGenerator");
					spriteBatch.Draw(generator, K.position - camPos, null, Color.White, K.orientation, new Vector2(generator.Width, generator.Height)/2, scale, SpriteEffects.None, layerDepth + .00001f);
				}
			}
		}
		public void Update(GameTime gameTime, Scene scene)
		{
			int time = (int)(gameTime.ElapsedGameTime.TotalMilliseconds);
			lifeTime += time;
			// Expiry returns at once, so an expired orb neither moves nor collides on that frame.
			if (lifeTime > lifeExpectancy)
			{
				removalFlag = true;
                if (orbType == OrbType.GravityWell)
                {
                    scene.AddSplashDamage(K.position, 500, 80, ownerType, ownerNetType, ownerNetID, Color.White, ProjectileType.CloudOfDeath, true);
                    scene.AddShockwave(K.position, 1500, ownerType, Color.White);
                }
				return;
			}
            // The glow runs from 0.15 to 0.4; because of Math.Abs it repeats about every 188 ms
            // (π·60).
            if (orbType == OrbType.PowerUp || orbType == OrbType.Money)
				glowAmount = (float)(Math.Abs(Math.Sin(lifeTime / 60.0) / 4) + .15);
			else
				glowAmount = 0;
			// Later steps override alpha. It fades in during the first phaseTime, then a money orb
			// follows its glow (165 to 229) while other types sit at 255. In the last phaseTime it
			// fades out, e.g. 500 ms left gives 128, and a wall's energy rule wins over all of
			// these.
			if (lifeTime < phaseTime)
				color.A = (byte)(((float)lifeTime / phaseTime) * 255);
            else
                if (orbType == OrbType.Money)
                    color.A = (byte)((glowAmount + .5) * 255);
				else
					color.A = 255;
			int timeLeft = lifeExpectancy - lifeTime;
			if (timeLeft < phaseTime)
				color.A = (byte)((((float)timeLeft / phaseTime) * 255)+1);

            if (orbType == OrbType.EnergyWall)
            {
                float flash = (float)Math.Abs(Math.Sin(lifeTime / 60.0)) * 35;
                // A wall's alpha tracks its remaining energy, e.g. half energy gives 111, plus a
                // flicker of up to 35.
                color.A = (byte)((energy / maxEnergy) * 220 + 1);
                color.A += (byte)flash;
            }

            Ship ship = scene.Player.Ship;
			Vector2 delta = ship.K.position - K.position;
			float deltaLength = delta.Length();
			// The pull starts only after fade-in, acts only on the local player's ship and ends
			// once that ship is removable.
			if (deltaLength < gravityRadius && lifeTime > phaseTime && !ship.Removable && orbType == OrbType.Money)
			{
				// On contact the cash is added, plus ship energy of cash/50 (100 cash gives 2), or
				// 20 when cash is zero.
				if (deltaLength < ship.Attributes.CollisionRadius)
				{
					removalFlag = true;
					scene.LocalPlayerData.CurrentCash += cash;
                    if (cash != 0)
                        scene.Player.Ship.AddEnergy(cash / 50);
                    else
                        scene.Player.Ship.AddEnergy(20);
				}
				delta.Normalize();
				// The pull strength is ((R-d)/R)² · 10, squared again and times 16. At d = 875 of
				// R = 1750 that is 0.25 · 10 = 2.5, then 6.25 · 16 = 100. Speed is capped at
				// (R-d)/R · 105, at least 10, so that same distance gives 52.5.
				float distFactor = (gravityRadius - deltaLength) / gravityRadius;
				distFactor *= distFactor;
				distFactor = distFactor * 10;
					
				delta *= distFactor * distFactor;
				CurrentSteering.linear = new Vector2(delta.X, delta.Y) * 16;
				float maxMove = ((gravityRadius - deltaLength) / gravityRadius) * 35 * 3;
				if (maxMove < 10)
					maxMove = 10;
				if (K.velocity.Length() > maxMove)
				{
					K.velocity.Normalize();
					K.velocity *= maxMove;
				}
			}
			else
			{
				// With no pull the orb brakes each frame: it loses 20% of its speed above 50 and
				// 1% above 0.05, and otherwise stops.
				CurrentSteering.linear = Vector2.Zero;
				K.acceleration = Vector2.Zero;
				float speed = K.velocity.Length();
				if (speed > 50)
				{
					K.velocity.Normalize();
					speed *= .8f;
					K.velocity *= speed;
				}
				else if (speed > .05)
				{
					K.velocity.Normalize();
					speed *= .99f;					
					K.velocity *= speed;

				}
				else
					K.velocity *= 0;
			}
			// If the inventory accepts the orb, it is installed when a slot is free, announced,
			// and the orb is removed. Otherwise the error sound plays only when AddNotification
			// returns true.
			if (deltaLength < ship.Attributes.CollisionRadius && orbType == OrbType.PowerUp && lifeTime > phaseTime && !ship.Removable)
			{
				if(scene.LocalPlayerData.AddPowerOrbToInventory (powerOrb))
				{
					if(scene.LocalPlayerData.InstalledPowerOrbs.Count < scene.Player.Ship.Attributes.NumPowerOrbSlots)
					{
						scene.LocalPlayerData.InstallPowerOrb (powerOrb);
					}
					NotificationSystem.AddNotification("Obtained " + powerOrb.Attributes.Level.ToString() + " " + powerOrb.Attributes.Type.ToString() +" Orb!", Vector2.Zero, powerOrb.Attributes.Color, false, true, scene.Time);
                    scene.AudioManager.PlaySound("PowerUp");
					removalFlag = true;
                    scene.TriggerSystem.GetPowerOrb(scene);
				}
				else if(NotificationSystem.AddNotification("Power orb inventory full!", Vector2.Zero, Color.Orange, false, false, scene.Time))
                    scene.AudioManager.PlaySound("MenuError");
			}
			if (orbType == OrbType.EnergyWall)
			{
				if (energy < 0)
					removalFlag = true;

                // SetCross is called on the owner's ship, whether that ship is networked or the
                // local player's.
                foreach (KeyValuePair<int, Ship> ourShip in scene.NetworkShips.playerShips)
                {
                    if (ourShip.Value.NetworkID == ownerNetID)
                        ourShip.Value.SetCross(this);
                }
                if (ownerNetID == scene.Player.Ship.NetworkID)
                    scene.Player.Ship.SetCross(this);

				// temp and minDistance carry across every CheckWallCollision call, so only the
				// nearest hit over all lists is handled, once per frame.
				Ship temp = null;
				float minDistance = 100000000;
				Vector2 collisionPoint = Vector2.Zero;
				List<Ship> shipList = null;
				// Walls owned by the player hit enemy ships, and all other walls hit friendly
				// ships.
				if (ownerType == EntityType.PLAYER_TYPE)
					shipList = scene.EnemyShips;
				else
					shipList = scene.FriendlyShips;
				CheckWallCollision(shipList, ref temp, ref minDistance, ref collisionPoint);
                // With friendly fire in a network session, the local player's walls also hit other
                // players' ships but not the local ship. Walls from remote players hit the local
                // ship unless it is removable.
                if (scene.NetworkSession != null && scene.LocalGameData.FriendlyFire)
                {
                    if(ownerNetType == NetworkEntityType.PlayerType)
                    {
                        newShipList.Clear();
					    foreach (KeyValuePair<int, Ship> friendly in scene.NetworkShips.playerShips)
						    newShipList.Add(friendly.Value);
					    newShipList.Remove(scene.Player.Ship);
					    CheckWallCollision(newShipList, ref temp, ref minDistance, ref collisionPoint);
                    }
                    if (ownerNetType == NetworkEntityType.RemotePlayerType)
                    {
                        newShipList.Clear();
						if (!scene.Player.Ship.Removable)
						{	
							newShipList.Add(scene.Player.Ship);
							CheckWallCollision(newShipList, ref temp, ref minDistance, ref collisionPoint);
						}
                    }
                }
				if (temp != null)
				{
					// An invulnerable ship takes no damage and costs the wall no energy, but it
					// still throws sparks.
					if (!temp.IsInvulnerable)
					{
						energy -= .75f;
						temp.ProcessCollision (1, DamageType.Normal, ProjectileType.WallOfDeath, ownerNetType, ownerNetID);
					}
					// Spark count is r^1.5 / 20000 + 1, so a collision radius of 1000 gives
					// (int)1.58 + 1 = 2.
					int particleCount = (int)(Math.Pow(temp.Attributes.CollisionRadius, 1.5) / 20000.0) + 1;
					for (int i = 0; i < particleCount; i++)
					{
						Vector2 dir = RandomMath.RandomDirection() * (RandomMath.RandomBetween(0, temp.Attributes.CollisionRadius));
						scene.ExposionSparkParticles.AddParticles(new Vector3(temp.K.position, 0), new Vector3(dir, 0) * 6, 1);
					}
				}
			}
            if (orbType == OrbType.GravityWell)
            {
                // Targets are chosen as for walls. Each frame the well then adds 6 pairs of
                // particles moving inward at speeds that grow with their distance.
                List<Ship> shipList = null;
                if (ownerType == EntityType.PLAYER_TYPE)
                    shipList = scene.EnemyShips;
                else
                    shipList = scene.FriendlyShips;
                CheckGravWellCollision(shipList, scene);
                if (scene.NetworkSession != null && scene.LocalGameData.FriendlyFire)
                {
                    if(ownerNetType == NetworkEntityType.PlayerType)
                    {
                        newShipList.Clear();
					    foreach (KeyValuePair<int, Ship> friendly in scene.NetworkShips.playerShips)
						    newShipList.Add(friendly.Value);
					    newShipList.Remove(scene.Player.Ship);
					    CheckGravWellCollision(newShipList, scene);
                    }
                    if (ownerNetType == NetworkEntityType.RemotePlayerType)
                    {
                        newShipList.Clear();
						if (!scene.Player.Ship.Removable)
						{
							newShipList.Add(scene.Player.Ship);
							CheckGravWellCollision(newShipList, scene);
						}
                    }
                }
                for (int i = 0; i < 6; i++)
                {
                    Vector2 dir = AngleHelper.ToVector(RandomMath.RandomBetween(0, MathHelper.TwoPi));
                    float dist = RandomMath.RandomBetween(0, 800);
                    scene.WarpInParticles2.AddParticle(new Vector3(K.position, 0) + new Vector3(dir, 0) * dist * .7f,
                            new Vector3(dir, 0) * -5 * dist);
                    scene.WarpInParticles.AddParticle(new Vector3(K.position, 0) + new Vector3(dir, 0) * dist * 1.6f,
                            new Vector3(dir, 0) * -5 * dist);
                }
            }
            // The base update runs last, after the steering and velocity changes above.
            base.Update(gameTime);
		}
        public void SubtractWallEnergy(float damage)
        {
            // Only a quarter of the damage reaches the wall, e.g. 40 damage takes 10 energy.
            energy -= damage * .25f;
        }

		/// <summary>
		/// Treats the wall as two crossed segments through K.position, each at the current length,
		/// and skips warping ships. A circle test comes first. Ships with collision rectangles that
		/// are not invulnerable then get rectangle hits, and all other ships use the circle's
		/// contact point. The nearest hit updates the ref arguments.
		/// </summary>
		public void CheckWallCollision(List<Ship> shipList, ref Ship temp, ref float minDistance, ref Vector2 collisionPoint) 
		{
			Vector2 collPoint = Vector2.Zero;
			float percent = (float)lifeTime / (float)phaseTime;
			if (percent > 1)
				percent = 1;
			foreach (Ship s in shipList)
			{
				if (!s.IsWarping)
				{
					Vector2 longSide = AngleHelper.ToVector(K.orientation);
					longSide *= wallLength * percent;
					Vector2 shortSide = AngleHelper.ToVector(K.orientation + (float)(Math.PI / 2.0));
					shortSide *= wallLength * percent;
					CircleLineCollisionResult circleLineRes = new CircleLineCollisionResult();
					if (CollisionHelper.CircleLineCollide(s.K.position, s.Attributes.CollisionRadius, K.position - longSide / 2, K.position + longSide / 2, ref circleLineRes) 
					    || CollisionHelper.CircleLineCollide(s.K.position, s.Attributes.CollisionRadius, K.position - shortSide / 2, K.position + shortSide / 2, ref circleLineRes))
					{
						if (s.Attributes.NumCollisionRects > 0 && !s.IsInvulnerable)
						{
							foreach (OrientedRectangle rect in s.CollisionRects)
							{
								if (CollisionHelper.LineOrientedRectangleIntersect(rect, K.position - longSide / 2, K.position + longSide / 2, s.K.orientation, out collPoint) 
								    ||  CollisionHelper.LineOrientedRectangleIntersect(rect, K.position - shortSide / 2, K.position + shortSide / 2, s.K.orientation, out collPoint))
								{
									float dist = Vector2.Distance(collPoint, K.position);
									if (dist < minDistance)
									{
										temp = s;
										minDistance = dist;
										collisionPoint = collPoint;
									}
								}
							}
						}
						else
						{
							float dist = Vector2.Distance(circleLineRes.Point, K.position);
							if (dist < minDistance)
							{
								temp = s;
								minDistance = dist;
								collisionPoint = circleLineRes.Point;
							}
						}
					}
				}
			}
		}
        /// <summary>
        /// Pulls each ship inside wallLength, except enemy stations, toward the centre. The pull is
        /// 5000/Weight · (1 - d/R), e.g. weight 50 at half the radius gives 50, and it is ten times
        /// stronger in Deathmatch. Small non-player ships also get a zero-damage ProcessCollision
        /// call.
        /// </summary>
        public void CheckGravWellCollision(List<Ship> shipList, Scene scene)
        {
			foreach (Ship s in shipList)
            {
                float distance = Vector2.Distance(K.position, s.K.position);
                if (distance < wallLength 
                    && !s.IsEnemyStation)
                {
                    Vector2 vel = K.position - s.K.position;
                    vel.Normalize();
                    vel *= (5000.0f / s.Attributes.Weight) * (1 - (distance / wallLength));
                    if(scene.LocalGameData.GameMode == GameMode.Deathmatch)
                        vel *=10;
                    s.K.velocity += vel;
					s.IsGravWelled = true;
					if (s.Attributes.SizeType == ShipSizeType.Small && s.Type != EntityType.PLAYER_TYPE)
						s.ProcessCollision(0, DamageType.Normal, ProjectileType.WallOfDeath, ownerNetType, ownerNetID,true);
                }
            }
        }
	}
}
