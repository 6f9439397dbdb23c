/*
 * Draws a scrolling space background each frame in three passes: a full-viewport cloud texture run
 * through a shader effect, 128 stars spread over 8 parallax layers, and then zero or more planet
 * sprites. The constructor picks the planets from the game mode and level and fills four parallel
 * lists in matching order. LoadContent must run before Draw, because it loads the textures and
 * effect and creates the SpriteBatch. Scrolling is not driven by time: Draw compares the position
 * it is given with the previous one and moves stars and planets against that change, with farther
 * layers moving less.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    /// <summary>
    /// Renders a cloud and star field background
    /// </summary>
    public partial class Starfield : IDisposable
    {
        /// <summary>
        /// 128 stars split over 8 layers by index modulo 8, so each layer holds 16 stars.
        /// </summary>
        private const int numberOfStars = 128;
        /// <summary>
        /// Must match the lengths of layerColors, movementFactors and starSizes, which are all
        /// indexed by layer.
        /// </summary>
        private const int numberOfLayers = 8;
        /// <summary>
        /// Limit on the per-draw star step. Because the step is 5% of the position change, this
        /// allows a jump of up to 2560 units before the stars are regenerated.
        /// </summary>
        private const float maximumMovementPerUpdate = 128;
        /// <summary>
        /// Alpha falls from 255 to 32 as the layer index rises, so slower, farther layers also look
        /// fainter.
        /// </summary>
        private static readonly Color[] layerColors =
            new Color[]
                {
                    new Color(255, 255, 255, 255), new Color(255, 255, 255, 216),
                    new Color(255, 255, 255, 192), new Color(255, 255, 255, 160),
                    new Color(255, 255, 255, 128), new Color(255, 255, 255, 96),
                    new Color(255, 255, 255, 64), new Color(255, 255, 255, 32)
                };
        private static readonly string[] pStrings = new string[]
                                                        {
                                                            "images/greenplanet",
                                                            "images/blueplanet",
                                                             "images/redplanet"
                                                        };
        /// <summary>
        /// Scroll factors for randomly chosen planets, taken by planet slot and not by texture, so
        /// the first planet always moves at 0.82 and a second at 0.9.
        /// </summary>
        private static readonly float[] pMovementFactors = new float[]
                                                               {
                                                                   0.82f ,
                                                                   0.9f,
                                                                   0.96f
                                                               };
        private static readonly float[] pScales = new float[]
                                                      {
                                                          3f, 
                                                          1.5f , 
                                                          1f 
                                                      };
        /// <summary>
        /// Parallax factors per star layer. Layer 0 moves at 80% of the step and layer 7 at 10%.
        /// </summary>
        private static readonly float[] movementFactors = new float[]
                                                              {
                                                                  0.80f,
                                                                  0.70f,
                                                                  0.60f,
                                                                  0.50f,
                                                                  0.40f,
                                                                  0.30f,
                                                                  0.20f,
                                                                  0.10f,
                                                              };
        /// <summary>
        /// Set only for random planets. In story mode it keeps its default of zero, so story
        /// planets are drawn unrotated.
        /// </summary>
        private float pRotation ;
        private static readonly Color backgroundColor = new Color(0, 0, 32);
        /// <summary>
        /// Position from the previous Draw; the difference to the current one drives all scrolling.
        /// </summary>
        private Vector2 lastPosition;
        private Vector2 position;
        private Vector2[] stars;
        private Vector2 planetPos= new Vector2(200,200);
        private readonly Vector4 color1;
        private readonly Vector4 color2;
        private readonly ContentManager contentManager;
        private readonly GraphicsDevice graphicsDevice;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Per-layer scale applied to the orb texture when each star is drawn.
        /// </summary>
        private static readonly float[] starSizes = new float[]
                                                    {
                                                        0.02f,
                                                        0.0175f,
                                                        0f,
                                                        0.015f,
                                                        0.01f,
                                                        0.01f,
                                                        0.01f,
                                                        0.01f,
                                                    };
        private Texture2D starTexture;
        private Texture2D cloudTexture;
        /// <summary>
        /// planetTextures, planetStrings, planetPositions, planetScales and planetMoveSpeeds are
        /// parallel lists. Entry n in each describes the same planet, and Draw walks them by one
        /// shared index.
        /// </summary>
        private List<Texture2D> planetTextures = new List<Texture2D>();
        private List<string> planetStrings = new List<string>();
        private List<Vector2> planetPositions = new List<Vector2>();
        private List<float> planetScales = new List<float>();
        private List<float> planetMoveSpeeds = new List<float>();
        private Effect cloudEffect;
        private EffectParameter cloudEffectPosition;
        private EffectParameter ColorParam1;
        private EffectParameter ColorParam2;

        /// <summary>
        /// Initializes a new instance of the <see cref="Starfield"/> class.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="color1">The color1.</param>
        /// <param name="color2">The color2.</param>
        /// <param name="graphicsDevice">The graphics device.</param>
        /// <param name="contentManager">The content manager.</param>
        /// <param name="level"></param>
        /// <param name="gameMode"> </param>
        public Starfield(Vector2 position, Vector4 color1, Vector4 color2,
                         GraphicsDevice graphicsDevice, ContentManager contentManager, int level, GameMode gameMode)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            if (contentManager == null)
            {
                throw new ArgumentNullException("contentManager");
            }
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;
            this.color1 = color1;
            this.color2 = color2;
            // The array has to exist before Reset runs, because Reset fills every slot.
            stars = new Vector2[numberOfStars];
            // Reset reads the graphics device viewport, so it can only run after the device field
            // is assigned above.
            Reset(position);
            // Story levels 0, 1, 3, 4 and 5 get fixed planets, and any other story level gets
            // none. Every other game mode gets random planets.
            if (gameMode == GameMode.Story)
            {
                if (level == 0)
                {
                    planetStrings.Add("images/planetearth");
                    planetStrings.Add("images/moon");
                    planetScales.Add(4f);
                    planetScales.Add(1f);
                    planetPositions.Add(new Vector2(200, 200));
                    planetPositions.Add(new Vector2(250, 250));
                    planetMoveSpeeds.Add(0.85f);
                    planetMoveSpeeds.Add(0.925f);
                }
                if (level == 4)
                {
                    planetStrings.Add("images/planetEarthDestroyed");
                    planetStrings.Add("images/moon");
                    planetStrings.Add("images/enemygroupplanet");
                    planetScales.Add(4f);
                    planetScales.Add(0.25f);
                    planetScales.Add(1.75f);
                    planetPositions.Add(new Vector2(-600, 400));
                    planetPositions.Add(new Vector2(-850, 400));
                    planetPositions.Add(new Vector2(-800, 400));
                    planetMoveSpeeds.Add(0.81f);
                    planetMoveSpeeds.Add(0.89f);
                    planetMoveSpeeds.Add(0.95f);
                }

                if (level == 1)
                {
                    planetStrings.Add("images/greenPlanet");
                    planetScales.Add(3f);
                    planetPositions.Add(new Vector2(300, 200));
                    planetMoveSpeeds.Add(0.85f);
                }

                if (level == 3)
                {
                    planetStrings.Add("images/bluePlanet");
                    planetScales.Add(3f);
                    planetPositions.Add(new Vector2(300, 300));
                    planetMoveSpeeds.Add(0.85f);
                }

                if (level == 5)
                {
                    planetStrings.Add("images/redPlanet");
                    planetScales.Add(3f);
                    planetPositions.Add(new Vector2(300, 500));
                    planetMoveSpeeds.Add(0.85f);
                }
            }
            else
            {
                // Random mode: one or two planets taken as consecutive entries of pStrings,
                // wrapping around. For example, with two planets and first = 2, the red planet
                // comes first and then the green one, through (i + first) % 3.
                int numberOfPlanets = RandomMath.RandomIntBetween(1, 2);
                int first = RandomMath.RandomIntBetween(0, 3 - numberOfPlanets);
                pRotation = RandomMath.RandomBetween(0, MathHelper.Pi);
                for (int i = 0; i < numberOfPlanets; i++)
                {
                    planetStrings.Add(pStrings[(i + first) % 3]);
                    // Speed depends only on slot i, and i never exceeds 2 here, so the three-entry
                    // array is enough.
                    planetMoveSpeeds.Add(pMovementFactors[i]);
                    planetScales.Add(RandomMath.RandomBetween(0.75f, 3.2f));
                    // A unit direction times 333 plus (600, 0) puts each planet on a circle of
                    // radius 333 around (600, 0).
                    planetPositions.Add(RandomMath.RandomDirection() * 333f + new Vector2(600f, 0f));

                }
            }
        }

        /// <summary>
        /// Loads planet textures in the order of planetStrings, so texture n lines up with
        /// position, scale and speed n in Draw.
        /// </summary>
        public void LoadContent()
        {
            cloudTexture = contentManager.Load<Texture2D>("Images/Clouds");
            cloudEffect = contentManager.Load<Effect>("Effects/Clouds");
            foreach (string s in planetStrings)
            {
                planetTextures.Add(contentManager.Load<Texture2D>(s));
            }
            // Parameter handles are cached once here; Draw sets Position, Color1 and Color2 on
            // them every frame.
            cloudEffectPosition = cloudEffect.Parameters["Position"];
            ColorParam1 = cloudEffect.Parameters["Color1"];
            ColorParam2 = cloudEffect.Parameters["Color2"];
            starTexture = contentManager.Load<Texture2D>("Images/orb");
            // The SpriteBatch is created here and not in the constructor, so Draw fails if
            // LoadContent has not been called.
            spriteBatch = new SpriteBatch(graphicsDevice);
        }

        /// <summary>
        /// Unloads the content.
        /// </summary>
        public void UnloadContent()
        {
            // Only the cloud resources and the SpriteBatch are released. Draw cannot run again
            // until LoadContent recreates them.
            cloudTexture = null;
            cloudEffect = null;
            cloudEffectPosition = null;
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }
        }

        /// <summary>
        /// Resets the stars.
        /// </summary>
        /// <param name="position">Initial position.</param>
        public void Reset(Vector2 position)
        {
            // Scatters all stars uniformly over the current viewport and sets both stored
            // positions to the given one, so the next Draw begins with no movement.
            int width;
            int height;
            // retrieve the viewport width and height
            Viewport viewport = graphicsDevice.Viewport;
            width = viewport.Width;
            height = graphicsDevice.Viewport.Height;
            // regenerate new stars
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i] = new Vector2(
                    RandomMath.Random.Next(0, width),
                    RandomMath.Random.Next(0, height));
            }
            // Setting lastPosition and position together makes the next step zero, so stars do not
            // jump after a reset.
            lastPosition = this.position = position;
        }

        /// <summary>
        /// Draws the star field and clouds starting from the specified position.
        /// </summary>
        /// <param name="position">
        /// The current screen position of the player.
        /// </param>
        public void Draw(Vector2 position)
        {
            // Shifts the stored positions before the step is computed, so stepsize is the change
            // since the previous Draw.
            lastPosition = this.position;
            this.position = position;
            // Stars move against the camera at 5% of its displacement. For example, moving from
            // (0,0) to (100,0) gives a step of (-5,0), and a layer-0 star at zoom 1 then moves -5
            // × 0.8 × 1 × 5 = -20 pixels.
            Vector2 stepsize = -1f * (position - lastPosition) * 0.05f;
            Rectangle bounds = new Rectangle(0, 0,
                                             graphicsDevice.Viewport.Width,
                                             graphicsDevice.Viewport.Height);
            graphicsDevice.Clear(backgroundColor);
            // clouds
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            // Immediate sort mode sends each sprite to the device as soon as it is drawn, so the
            // effect pass begun here shades the cloud draw below.
            cloudEffect.Begin();
            cloudEffectPosition.SetValue(this.position);
            ColorParam1.SetValue(color1);
            ColorParam2.SetValue(color2);
            cloudEffect.CurrentTechnique.Passes[0].Begin();
            // The cloud texture is stretched over the whole viewport, and the effect uses the
            // current position and both colors to vary its look.
            spriteBatch.Draw(cloudTexture, bounds, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1);
            
            spriteBatch.End();
            // The sprite batch ends before the pass and effect end, so the cloud draw is sent
            // while the shader is still active.
            cloudEffect.CurrentTechnique.Passes[0].End();
            cloudEffect.End();
            // don't draw stars if we move too much
            if (stepsize.Length() > maximumMovementPerUpdate)
            {
                // A very large jump regenerates the stars and skips drawing stars and planets for
                // this frame, while the clouds drawn above stay on screen.
                Reset(position);
                return;
            }
            // stars
            spriteBatch.Begin();
            for (int i = 0; i < stars.Length; i++)
            {
                // Index modulo 8 spreads the layers evenly over the array, so neighbouring stars
                // sit in different layers.
                int layer = i % movementFactors.Length;
                // draw stars
                stars[i] += stepsize * movementFactors[layer] * Scene.camera.zoom * 5;
                // Stars that leave the viewport wrap to the opposite edge at a random spot along
                // that edge, so the star count on screen stays constant.
                if (stars[i].X < bounds.X)
                {
                    stars[i].X = bounds.X + bounds.Width;
                    stars[i].Y = bounds.Y +
                                 RandomMath.Random.Next(bounds.Height);
                }
                if (stars[i].X > bounds.X + bounds.Width)
                {
                    stars[i].X = bounds.X;
                    stars[i].Y = bounds.Y +
                                 RandomMath.Random.Next(bounds.Height);
                }
                if (stars[i].Y < bounds.Y)
                {
                    stars[i].X = bounds.X +
                                 RandomMath.Random.Next(bounds.Width);
                    stars[i].Y = bounds.Y + bounds.Height;
                }
                if (stars[i].Y > bounds.Y + graphicsDevice.Viewport.Height)
                {
                    stars[i].X = bounds.X +
                                 RandomMath.Random.Next(bounds.Width);
                    stars[i].Y = bounds.Y;
                }
                // Each star uses its layer's fade color and scale, with the texture origin offset
                // by (128, 128).
                spriteBatch.Draw(starTexture, stars[i], null, layerColors[layer],
                    0, new Vector2(maximumMovementPerUpdate, maximumMovementPerUpdate), starSizes[layer], SpriteEffects.None, 1);
            }
            // draw planets
            int count = 0;
            foreach (Texture2D tex in planetTextures)
            {
                // Planets move by the same step as stars, scaled by their own speed factor. Their
                // positions are kept and accumulate, and they are not wrapped, so they can scroll
                // out of view for good.
                planetPositions[count] += stepsize * planetMoveSpeeds[count] * Scene.camera.zoom*5f;
                // Rotating around the texture center keeps the planet centered on its stored
                // position at any scale.
                spriteBatch.Draw(tex, planetPositions[count], null, Color.White, pRotation , new Vector2(tex.Width,tex.Height)/2f, planetScales[count], SpriteEffects.None, 1);
                count++;
            }
            
            spriteBatch.End();
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="Starfield"/> class. 
        /// Allows an <see cref="T:System.Object"/> to attempt 
        /// to free resources and perform other cleanup operations before 
        /// the <see cref="T:System.Object"/> is reclaimed by garbage collection.
        /// </summary>
        ~Starfield()
        {
            // When called from the finalizer, Dispose(false) releases nothing, because only the
            // disposing path touches the SpriteBatch.
            Dispose(false);
        }
        /// <summary>
        /// Performs application-defined tasks associated with freeing, 
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization after an explicit dispose stops the finalizer from running
            // later for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Performs application-defined tasks associated with 
        /// freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// Whether or not to explicitly dispose our resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The lock keeps two concurrent Dispose calls from both disposing the same
            // SpriteBatch.
            if (disposing)
            {
                lock (this)
                {
                    if (spriteBatch != null)
                    {
                        spriteBatch.Dispose();
                        spriteBatch = null;
                    }
                }
            }
        }
    }
}
