/*
 * Drives a story-mode backdrop in which a large planet and two slowly spinning stations drift with
 * parallax. When the end game starts, a bomb sprite shrinks at screen center while particles
 * stream around the camera, then the planet tints orange and is covered in pooled sprite-sheet
 * explosions. LoadContent fills the object list only on story level 7, while Update and Draw act
 * only on story level 8. Draw records the position it is given on each call, and Update reads the
 * difference between the last two to push particles. SetEndGame starts the sequence, Update
 * advances timers and animation frames, and Draw moves and renders everything.
 */
namespace FunGame
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;
    public class ActiveBackground
    {
        List<BackgroundObject> bgObjects = new List<BackgroundObject>();
        /// <summary>
        /// Pooled explosions are reused across the sequence, and Get hands back an existing object,
        /// so Update reassigns every field when it spawns one.
        /// </summary>
        Pool<AnimatedObject> explosionPool = new Pool<AnimatedObject>(256);
        /// <summary>
        /// lastPosition and position are written only by Draw; Update reads their difference as the
        /// most recent per-call movement.
        /// </summary>
        Vector2 lastPosition;
        Vector2 position;
        Vector2 startPosition;

        const double DestroyPhaseTime = 3;
        double explosionTime;
        /// <summary>
        /// Seconds between explosion spawns. explosionTime is reset to zero after each spawn, so at
        /// most one explosion starts per Update. At 60 updates a second (about 0.0167 s each), one
        /// starts on every update.
        /// </summary>
        double explosionInterval = 0.004f;

        /// <summary>
        /// Once bombTime passes this many seconds, Destroyed is set, but particles keep flowing
        /// until bombTime reaches 6.5.
        /// </summary>
        const double bombMoveTime = 4;
        const double bombSink = 4;
        Texture2D bomb;
        float bombScale = 0.5f;

        public bool Destroyed = false;
        bool endGameInitiated = false;
        public double DestroyTime = 0;
        double bombTime = 0;
        float bombRotation = 0;

        public ActiveBackground(Vector2 position)
        {
            startPosition = position;
        }

        public void SetEndGame(Scene scene)
        {
            endGameInitiated = true;
            // This is the only place endGameInitiated is set, which enables the particle stream in
            // Update and the bomb sprite in Draw. The camera target is (-46000, 27000) rotated by
            // Pi/6 plus (2000, -9000).
            Scene.camera.SetView(Extensions.Rotate(new Vector2(-46000, 27000f), MathHelper.Pi / 6f) + new Vector2(2000, -9000), .2f, 8, 75);
        }

        public void LoadContent(ContentManager cm, Scene scene)
        {
            if (scene.LocalGameData.GameMode != GameMode.Story)
            {
                return;
            }
            if (scene.LocalGameData.CurrentLevel != 7)
            {
                return;
            }

            // Insertion order matters because the planet must be index 0: Update reads
            // bgObjects[0] to tint it and to place explosions around it.
            BackgroundObject backgroundPlanet = new BackgroundObject();
            backgroundPlanet.Texture = cm.Load<Texture2D>("images/greenPlanet");
            backgroundPlanet.Position = startPosition;
            backgroundPlanet.Scale = 4;
            backgroundPlanet.MovementFactor = .85f;
            backgroundPlanet.color = Color.White;
            bgObjects.Add(backgroundPlanet);

            BackgroundObject background1 = new BackgroundObject();
            background1.Texture = cm.Load<Texture2D>("images/EnemyStationCenter");
            background1.Position = startPosition + new Vector2(100, 200);
            background1.Scale = .08f;
            background1.MovementFactor = 0.9f;
            background1.color = Color.White;
            background1.RotationSpeed = .02f;
            bgObjects.Add(background1);

            BackgroundObject background2 = new BackgroundObject();
            background2.Texture = cm.Load<Texture2D>("images/EnemyStationCenter");
            background2.Position = startPosition + new Vector2(200, 0);
            background2.Scale = .06f;
            background2.MovementFactor = 0.92f;
            background2.color = Color.White;
            background2.RotationSpeed = .0217f;
            bgObjects.Add(background2);

            bomb = cm.Load<Texture2D>("images/planetDestroyer");
        }

        public void Update(Scene scene, GameTime gameTime)
        {
            if (scene.LocalGameData.GameMode != GameMode.Story)
            {
                return;
            }
            if (scene.LocalGameData.CurrentLevel != 8)
            {
                return;
            }

            if (endGameInitiated && bombTime < 6.5)
            {
                for (int i = 0; i < 20; i++)
                {
                    // Movement of the Draw position between the last two Draw calls; it is scaled
                    // by 10 and added to each particle's velocity, so the stream trails the
                    // motion.
                    var direction = position - lastPosition;
                    // At the starting bombScale of 0.5 this gives a 200-unit ring around the
                    // camera, and the ring shrinks with the bomb.
                    float radius = 200 * bombScale * 2;
                    if (radius < 0)
                    {
                        radius *= 1.5f;
                    }
                    Vector2 randomDirection = RandomMath.RandomDirection() * radius;
                    scene.AuraParticles.AddParticle(new Vector3(Scene.camera.K.position + randomDirection, 0), new Vector3(randomDirection + direction * 10, 0) * 6);
                }

                // Shrinking and timing wait until the camera move from SetEndGame finishes.
                // bombScale then falls by 0.005 per update, reaching zero after 100 updates.
                if (Scene.camera.HasArrived())
                {
                    bombScale -= .005f;
                    bombTime += gameTime.ElapsedGameTime.TotalSeconds;
                }

                if (bombTime > bombMoveTime)
                {
                    Destroyed = true;
                }
            }

            if (Destroyed)
            {
                DestroyTime += gameTime.ElapsedGameTime.TotalSeconds;
                explosionTime += gameTime.ElapsedGameTime.TotalSeconds;
                Color endColor = Color.Orange;
                // The tint reaches full orange at DestroyPhaseTime (3 s); at a DestroyTime of 1.5
                // the planet is halfway between white and orange.
                bgObjects[0].color = Color.Lerp(Color.White, endColor, (float)(DestroyTime) / (float)DestroyPhaseTime);
                if (explosionTime > explosionInterval)
                {
                    // With the planet's Scale of 4 this is 440, so explosions land 5 to 440 units
                    // from the planet center.
                    float offSet = 110 * bgObjects[0].Scale;

                    var explosion = explosionPool.Get().Item;

                    explosion.FrameCount = 16;
                    // Interval is in milliseconds, matching LifeTime, which accumulates
                    // TotalMilliseconds below: 16 frames of 40 ms give a 640 ms life.
                    explosion.Interval = 40;
                    explosion.LifeTime = 0;
                    explosion.MovementFactor = .85f;
                    explosion.Position = bgObjects[0].Position;
                    float noise = RandomMath.RandomBetween(5, offSet);
                    explosion.Position += RandomMath.RandomDirection() * noise;
                    float scaleFactor = .25f;
                    // A planet scale of 4 gives explosion scales between 0.25 and 1.
                    explosion.Scale = RandomMath.RandomBetween(1, bgObjects[0].Scale) * scaleFactor;
                    explosion.Texture = AbaddonContent.explosion;
                    explosion.Rotation = RandomMath.RandomBetween(0, MathHelper.Pi);

                    explosionTime = 0;
                }
            }

            for (int i = 0; i < explosionPool.NodeArray.Length; i++)
            {
                if (explosionPool.IsNodeActive(explosionPool.NodeArray[i]))
                {
                    AnimatedObject obj = explosionPool.NodeArray[i].Item;

                    obj.LifeTime += gameTime.ElapsedGameTime.TotalMilliseconds;

                    // The explosion goes back to the pool once the time for its last frame is used
                    // up.
                    if (obj.LifeTime > obj.Interval * obj.FrameCount)
                    {
                        explosionPool.Return(explosionPool.NodeArray[i]);
                    }
                    else
                    {
                        // Frames sit in a 4 by 4 sheet read row by row: at a LifeTime of 210 ms,
                        // frame 5 is column 1, row 1.
                        int frame = (int)(obj.LifeTime / obj.Interval);

                        obj.SourceRectangle = new Rectangle((frame % 4) * obj.Texture.Width / 4,
                                                            (frame / 4) * obj.Texture.Height / 4,
                                                            obj.Texture.Width / 4,
                                                            obj.Texture.Height / 4);
                    }

                }
            }
        }

        public void Draw(Vector2 position, SpriteBatch spriteBatch, Scene scene)
        {
            if (scene.LocalGameData.GameMode != GameMode.Story)
            {
                return;
            }
            if (scene.LocalGameData.CurrentLevel != 8)
            {
                return;
            }
            lastPosition = this.position;
            this.position = position;
            var difference = position - lastPosition; 
            // Backgrounds move a twentieth of the position change in the opposite direction,
            // scaled by MovementFactor; a +100 change in X shifts the planet by -4.25.
            var bgDifference = difference * (1 / 20f) * -1;

            for (int i = 0; i < bgObjects.Count; i++)
            {
                bgObjects[i].Position += bgDifference * bgObjects[i].MovementFactor;
                // Rotation advances once per Draw call, not by elapsed time.
                bgObjects[i].Rotation += bgObjects[i].RotationSpeed;
                spriteBatch.Draw(bgObjects[i].Texture, 
                    bgObjects[i].Position, 
                    null,
                    bgObjects[i].color, 
                    bgObjects[i].Rotation, 
                    new Vector2(bgObjects[i].Texture.Width, bgObjects[i].Texture.Height) / 2,
                    bgObjects[i].Scale, 
                    SpriteEffects.None, 
                    0f);
            }

            for (int i = 0; i < explosionPool.NodeArray.Length; i++)
            {
                if (explosionPool.IsNodeActive(explosionPool.NodeArray[i]))
                {
                    
                    AnimatedObject obj = explosionPool.NodeArray[i].Item;
                    obj.Position += bgDifference * obj.MovementFactor;

                    // An explosion still at LifeTime 0 has not yet been advanced by Update for
                    // this life, so no frame has been chosen and it is not drawn, though its
                    // position still follows the parallax above.
                    if (obj.LifeTime <= 0)
                    {
                        continue;
                    }

                        // The origin is the center of one frame of the 4 by 4 sheet, not of the
                        // whole texture.
                        spriteBatch.Draw(obj.Texture,
                           obj.Position,
                           obj.SourceRectangle,
                           Color.White,
                           obj.Rotation,
                           new Vector2(obj.Texture.Width / 4, obj.Texture.Height / 4) / 2,
                           obj.Scale,
                           SpriteEffects.None,
                           .1f);
                }
            }
            if (endGameInitiated)
            {
                // The bomb is drawn at a fixed screen center rather than a world position, and its
                // layer depth follows bombScale times 2.
                spriteBatch.Draw(bomb,
                       ScreenManager.centerOfScreen,
                       null,
                       Color.White,
                       0,
                       new Vector2(bomb.Width, bomb.Height) / 2,
                       bombScale,
                       SpriteEffects.None,
                       bombScale*2);
            }
        }
    }

    /// <summary>
    /// Plain data for one parallax sprite: MovementFactor scales how far it shifts with the Draw
    /// position, and RotationSpeed is added to Rotation on every Draw call.
    /// </summary>
    public class BackgroundObject
    {
        public Vector2 Position;
        public Vector2 EndPosition;
        public double Time;
        public float MovementFactor;
        public Texture2D Texture;
        public float Rotation;
        public float RotationSpeed;
        public Color color;
        public float Scale;
    }

    /// <summary>
    /// State for one sprite-sheet animation; LifeTime and Interval are in milliseconds, and Update
    /// derives the frame index and SourceRectangle from them.
    /// </summary>
    public class AnimatedObject
    {
        public Vector2 Position;
        public double Interval;
        public int FrameCount;
        public double LifeTime;
        public float MovementFactor;
        public Texture2D Texture;
        public float Rotation;
        public float Scale;
        public Rectangle SourceRectangle;
        public bool RemovalFlag;
    }
}
