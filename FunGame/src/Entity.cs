/*
 * A base game object with a sprite, draw settings, and a Kinematics and StaticSteering pair that
 * moves it on each Update. A new entity starts out marked removable. Initialize resets its motion
 * and scale and clears that mark, so the object can be reset for reuse, and PoolID holds a pool
 * slot. The LoadContent overloads set the sprite and center the origin on it. Draw and DrawGlow
 * skip entities outside a radius around the camera and draw the rest offset by the camera
 * position.
 */
using System;
using FunGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

namespace FunGame
{
    public class Entity
    {
        /// <summary>
        /// Starts true, so an entity is removable until Initialize clears the flag.
        /// </summary>
        protected bool removalFlag = true;
        protected bool loading = true;

        public Kinematics K;
        public StaticSteering CurrentSteering;
        protected Texture2D sprite;
        public Texture2D Sprite
        {
            get { return sprite; }
            set { sprite = value; }
        }

        protected Vector2 origin;
        protected float scale = 1.0f;
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        protected float glowAmount = 0;
        public float GlowAmount
        {
            get { return glowAmount; }
            set { glowAmount = value; }
        }

        protected float layerDepth = 0.5f;

        protected Color color = Color.White;
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public Vector2 Origin
        {
            get { return origin; }
        }

        public float LayerDepth
        {
            get { return layerDepth; }
            set { layerDepth = value; }
        }

        protected EntityType type;

        public EntityType Type
        {
            get { return type; }
            set { type = value; }
        }

        public bool Removable
        {
            get { return removalFlag; }
            set { removalFlag = value; }
        }
        /// <summary>
        /// Stays -1 until a pool slot is assigned through PoolID.
        /// </summary>
        protected int poolId = -1;
        public int PoolID
        {
            get { return poolId; }
            set { poolId = value; }
        }

        protected bool renderedThisFrame = false;

        public Entity()
        {
            this.K = new Kinematics();
            this.CurrentSteering = new StaticSteering();
        }

        /// <summary>
        /// Resets only motion, scale and the removal flag; color, glow, layer depth and sprite keep
        /// their old values.
        /// </summary>
        public virtual void Initialize()
        {
            CurrentSteering.angular = 0;
            CurrentSteering.linear = Vector2.Zero;
            K.acceleration = Vector2.Zero;
            K.velocity = Vector2.Zero;
            K.position = Vector2.Zero;
            K.rotation = 0;
            K.orientation = 0;
            scale = 1;
            removalFlag = false;
        }

        public virtual void LoadContent(string fileString)
        {
            sprite = Scene.content.Load<Texture2D>(fileString);
            // Integer division rounds down: a 33-pixel-wide sprite gets an origin X of 16.
            this.origin = new Vector2(sprite.Width / 2, sprite.Height / 2);
        }

        /// <summary>
        /// Setting Sprite through the property does not move the origin, so call this afterwards.
        /// </summary>
        public void SetOrigin()
        {
            this.origin = new Vector2(sprite.Width / 2, sprite.Height / 2);
        }

        public void LoadContent(Texture2D _sprite)
        {
            sprite = _sprite;
            this.origin = new Vector2(sprite.Width / 2, sprite.Height / 2);
        }

        public virtual void Update(GameTime gameTime)
        {
            K.Update(CurrentSteering, gameTime);
        }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 camPos)
        {
            if (sprite != null)
            {
                // The fixed 690 plus half the scaled on-screen width is converted back to world
                // units. For example, a 64-wide sprite at scale 1 and zoom 2 gives (690 + 64) / 2
                // = 377. Comparing squared distances avoids a square root.
                float cullRadius = (690 + sprite.Width * scale * Scene.camera.zoom * 0.5f) / Scene.camera.zoom;
                if (Vector2.DistanceSquared(K.position, camPos) < cullRadius * cullRadius)
                    spriteBatch.Draw(sprite, K.position - camPos, null, color, K.orientation, origin, scale, SpriteEffects.None, layerDepth);
            }

        }

        public virtual void DrawGlow(SpriteBatch spriteBatch, Vector2 camPos)
        {
            // The glow is a grey tint whose brightness is glowAmount, at full alpha. Nothing is
            // drawn unless glowAmount is above zero.
            Color c = new Color(glowAmount, glowAmount, glowAmount, 1.0f);
            if (glowAmount > 0 && sprite != null)
            {
                float cullRadius = (690 + sprite.Width * scale * Scene.camera.zoom * 0.5f) / Scene.camera.zoom;
                if (Vector2.DistanceSquared(K.position, camPos) < cullRadius * cullRadius)
                    spriteBatch.Draw(sprite, K.position - camPos, null, c, K.orientation, origin, scale, SpriteEffects.None, layerDepth);
            }
        }


    }
}
