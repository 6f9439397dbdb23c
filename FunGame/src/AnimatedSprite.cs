using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SharedContent;

namespace FunGame
{
    // The type of AnimatedSprite
    public enum AnimatedSpriteType
    {
        LensFlare,
        Explosion,
        Shockwave,
        MuzzleFlash,
        BeamFlash
    }

    // Regular Animated Sprite/Effect
    public class AnimatedSprite : Entity
    {
        #region Variables
        private Scene scene;

        private int spriteWidth = 256;          // Width of the sprite
        private int spriteHeight = 256;         // Height of the sprite

        private float interval = 20f;           // Interval between each frame
        private int frameCount = 8;             // Number of frames that the spritesheet has

        private Rectangle sourceRect;           // An area of the texture that is to be drawn
        private float timer;                    // How long has passed since the last frame update
        private int currentFrame;               // What frame is currently being shown

        private bool firstUpdate = true;        // First update?

        private AnimatedSpriteType animType = AnimatedSpriteType.Explosion;              // What type of animated effect it is

        private float damage = 1f;               // The damage to deal from the shockwave, muzzleflash, etc...
        private float collisionRadius;          // The radius of the collision the shockwave, muzzleflash, etc... have
        private EntityType ownerType;           // Type of entity that owns this effect

        private bool hasEmpEffect;              // Does this deal EMP damage? (Electromagnetic Pulse = Stuns)
        #endregion

        #region Shockwave Variables
        private NetworkEntityType netType;      // What type of entity this shockwave was caused from
        private Weapon parentWeapon;            // The parent weapon entity
        private float scaleIncrement = 0.025f;  // The amount to increase the scale after every update
        private float maxScale = 1.5f;          // The maximum size this shockwave will scale to
        private int ownerNetId = -1;            // The ID of the entity that owns this shockwave effect
        private float alpha;                    // The transparency of this effect
        private List<Ship> shipsHit = new List<Ship>();  // Ships this shockwave has already damaged
        #endregion

        public AnimatedSprite()
        {
            glowAmount = 1f;
        }

        // Initialize for the parent weapon's shockwave if there is any
        public void InitializeShockwave(Vector2 pos, float radius, Scene _scene, float _damage, EntityType _ownerType, NetworkEntityType netType, int ownerNetId, Color _color, bool spriteType, bool hasEmpEffect)
        {
            // Runs the base setup first so the shockwave fields set below are not overwritten by
            // it.
            Initialize();
            animType = AnimatedSpriteType.Shockwave;
            firstUpdate = true;
            ownerType = _ownerType;
            K.position = pos;
            collisionRadius = radius;
            scene = _scene;
            if (spriteType == true)
            {
                LoadContent(AbaddonContent.shock1);
                interval = 17.66f;
                frameCount = 24;
                // Computed from scale before scale is reset to 0, so the step depends on whatever
                // scale the sprite carried in.
                scaleIncrement = (scale / 16);
                color = _color;
                color.A = 180;
                alpha = 180f;
                glowAmount = 0.9f;
                // Largest scale grows with the collision radius, e.g. a radius of 300 gives 1.5
                // here and 2.5 with shock2's divisor of 120.
                maxScale = radius / 200;
            }
            else
            {
                LoadContent(AbaddonContent.shock2);
                interval = 17.66f;
                frameCount = 48;
                scaleIncrement = (scale / 24);
                maxScale = radius / 120;
                color = _color;
                color.A = 255;
                alpha = 255f;
                glowAmount = 0f;
            }
            // The shockwave starts invisible and grows by scaleIncrement toward maxScale.
            scale = 0f;
            layerDepth = Constants.AnimSpriteDepth;
            damage = _damage;
            this.hasEmpEffect = hasEmpEffect;
            this.netType = netType;
            this.ownerNetId = ownerNetId;
            shipsHit.Clear();

            currentFrame = 0;
            damage = _damage;
            timer = 0;
            // Frame size is taken from the loaded texture, so the whole sheet is one source
            // rectangle here.
            spriteWidth = sprite.Width;
            spriteHeight = sprite.Height;
            sourceRect = new Rectangle(0, 0, spriteWidth, spriteHeight);
            origin = new Vector2(spriteWidth / 2, spriteHeight / 2);
        }

        // Initialize as an explosion effect
        public void InitializeExplosion(Vector2 pos, float radius, Color _color, Scene _scene)
        {
            // The explosion always uses 64x64 frames regardless of the texture size, 16 of them at
            // 62 per frame.
            Initialize();
            firstUpdate = true;
            scene = _scene;
            animType = AnimatedSpriteType.Explosion;
            timer = 0f;
            interval = 62f;
            frameCount = 16;
            currentFrame = 0;
            LoadContent(AbaddonContent.explosion);

            spriteWidth = 64;
            spriteHeight = 64;

            K.position = pos;
            // Random rotation of roughly 0 to pi, so repeated explosions don't look identical.
            K.orientation = RandomMath.RandomBetween(0f, 3.14f);
            layerDepth = Constants.AnimSpriteDepth;
            color = _color;
            alpha = 255;
            sourceRect = new Rectangle(0, 0, spriteWidth, spriteHeight);
            origin = new Vector2(spriteWidth / 2, spriteHeight / 2);
            // Scales the 64-pixel frame to the radius, e.g. a radius of 128 gives scale 2.
            scale = radius/64;
            glowAmount = 0f;
        }

        // Initialize as a short flash at the muzzle of the firing weapon
        public void InitializeMuzzleFlash(Vector2 pos, float _scale, Weapon weapon, Color _color, Scene _scene)
        {
            InitializeFlash(pos, _scale, weapon, _color, _scene);
            animType = AnimatedSpriteType.MuzzleFlash;
        }

        // Initialize as the glow at the base of a beam; it lasts until the weapon sets Removable
        public void InitializeBeamFlash(Vector2 pos, float _scale, Weapon weapon, Color _color, Scene _scene)
        {
            InitializeFlash(pos, _scale, weapon, _color, _scene);
            animType = AnimatedSpriteType.BeamFlash;
        }

        private void InitializeFlash(Vector2 pos, float _scale, Weapon weapon, Color _color, Scene _scene)
        {
            Initialize();
            firstUpdate = true;
            scene = _scene;
            parentWeapon = weapon;
            LoadContent("Images/lensFlare");
            K.position = pos;
            K.orientation = weapon.K.orientation;
            interval = 20f;
            frameCount = 4;
            currentFrame = 0;
            timer = 0;
            color = _color;
            alpha = 255;
            scale = _scale;
            maxScale = _scale;
            layerDepth = Constants.AnimSpriteDepth;
            glowAmount = 1f;
            sourceRect = new Rectangle(0, 0, sprite.Width, sprite.Height);
        }

        public override void Update(GameTime gameTime)
        {
            timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (animType == AnimatedSpriteType.MuzzleFlash || animType == AnimatedSpriteType.BeamFlash)
                K.position = parentWeapon.K.position;
            while (timer >= interval && !removalFlag)
            {
                timer -= interval;
                currentFrame++;
                if (animType == AnimatedSpriteType.Shockwave)
                {
                    // The ring grows one step per frame and fades as it nears its largest size.
                    scale = Math.Min(scale + scaleIncrement, maxScale);
                    color.A = (byte)(alpha * (1 - scale / maxScale));
                    removalFlag = scale >= maxScale;
                }
                else if (animType == AnimatedSpriteType.BeamFlash)
                    scale = maxScale * (0.8f + 0.2f * (currentFrame % frameCount) / frameCount);
                else if (currentFrame >= frameCount)
                    removalFlag = true;
                else if (animType == AnimatedSpriteType.Explosion)
                {
                    // The frames run left to right, then down the sheet.
                    int columns = Math.Max(1, sprite.Width / spriteWidth);
                    sourceRect.X = currentFrame % columns * spriteWidth;
                    sourceRect.Y = currentFrame / columns * spriteHeight;
                }
                else
                    color.A = (byte)(alpha * (frameCount - currentFrame) / frameCount);
            }
            if (animType == AnimatedSpriteType.Shockwave && damage > 0)
                DamageReachedShips();
        }

        // Each ship of the other side is damaged once, when the growing ring first reaches it.
        private void DamageReachedShips()
        {
            float radius = collisionRadius * scale / maxScale;
            foreach (Ship ship in ownerType == EntityType.PLAYER_TYPE ? scene.EnemyShips : scene.FriendlyShips)
            {
                if (!ship.Removable && !ship.IsWarping && !shipsHit.Contains(ship) &&
                    Vector2.Distance(ship.K.position, K.position) < radius + ship.Attributes.CollisionRadius)
                {
                    shipsHit.Add(ship);
                    ship.ProcessCollision(damage, DamageType.Normal, ProjectileType.ShockWave, netType, ownerNetId, hasEmpEffect, false);
                }
            }
        }

        #region Draw Logic
        public override void Draw(SpriteBatch spriteBatch, Vector2 camPos)
        {
            if (sprite != null)
            {
                // Visible range in world units: a 680-unit screen margin plus half the drawn
                // sprite size, divided by zoom. At zoom 1 with a 256-wide sprite at scale 1 this
                // is 808.
                float distCutOff = (680f + (((float)sprite.Width * scale) * Scene.camera.zoom * 0.5F)) / Scene.camera.zoom;
                // Compared squared to avoid a square root per sprite.
                if (Vector2.DistanceSquared(K.position, camPos) < distCutOff * distCutOff)
                {
                    spriteBatch.Draw(sprite, K.position - camPos, sourceRect, color, K.orientation, origin, scale, SpriteEffects.None, layerDepth);
                }
            }
        }

        public override void DrawGlow(SpriteBatch spriteBatch, Vector2 camPos)
        {
            // Glow is drawn as a gray tint of the sprite; a glowAmount of 0 skips the glow pass
            // entirely.
            Color glowColor = new Color(glowAmount, glowAmount, glowAmount, 1);
            if (sprite != null && glowAmount > 0f)
            {
                float distCutOff = (680f + (((float)sprite.Width * scale) * Scene.camera.zoom * 0.5F)) / Scene.camera.zoom;
                if (Vector2.DistanceSquared(K.position, camPos) < distCutOff * distCutOff)
                {
                    spriteBatch.Draw(sprite, K.position - camPos, sourceRect, glowColor, K.orientation, origin, scale, SpriteEffects.None, layerDepth);
                }
            }
        }
        #endregion
    }
}
