/*
 * Distorts the finished frame around short-lived bubbles. The Add methods queue bubbles, and
 * Update grows each bubble's width and fades its strength until it drops below zero. Draw copies
 * the back buffer, and RenderDisplacement builds a half-size displacement map by running the
 * previous map back through the WarpBuffer technique once per bubble. WarpRender then redraws the
 * copied frame through that map. LoadContent must run before Draw.
 */
using System.Collections.Generic;
using FunGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    public partial class WarpPostProcessComponent
    {
        /// <summary>
        /// A struct, so loops get copies and Update must write each changed value back into its
        /// node.
        /// </summary>
        struct WarpInstance {
            public float TimeElapse;
            public float WidthGrowth;
            public float maxWidth;
            public float Strength;
            public float animSpeed;
            public Vector2 Center;
            public WarpInstance(Vector2 center, float strength, float radius, float _animSpeed) {
                Center = center;
                TimeElapse = 0;
                WidthGrowth = 0;
                maxWidth = radius;
                Strength = strength;
                animSpeed = _animSpeed;
            }
        }


        private const float MAXSTRENGTH = 5f;
        private const float maxWarpBubbles = 2f;
        private GraphicsDevice GraphicsDevice;
        private SpriteBatch sBatch;
        private ContentManager content;
        private Effect warpEffect;
        private float animSpeed = .25f;
        private RenderTarget2D displacementBuffer;
        private Texture2D warpDisplacementTexture;

        private LinkedList<WarpInstance> warpBubbles;

        private ResolveTexture2D inputTexture;
        private Vector2 screenDimensions;

        public WarpPostProcessComponent(Game game)
        {
            content = game.Content;
            warpBubbles = new LinkedList<WarpInstance>();
            this.GraphicsDevice = game.GraphicsDevice;
        }

        public void AddShockBubble(Vector2 warpPosition, float radius, Camera camera) {
            // Adds are refused only when more than two bubbles are live, so the list can reach
            // three.
            if (warpBubbles.Count > maxWarpBubbles)
                return;
            
            // A shock bubble starts weak and fades slowly, and its radius is scaled by 1/200, so
            // radius 100 gives maxWidth .5, five times a warp bubble of the same radius.
            WarpInstance wi = new WarpInstance(warpPosition, .9f, radius / 200f, .2f);
            warpBubbles.AddLast(wi);
        }

        public void AddWarpBubble(Vector2 warpPosition, float radius, Camera camera) {
            if (warpBubbles.Count > maxWarpBubbles) {
                return;
            }

            // Fade per second is 1.2 * 6 * .6 = 4.32, so strength 5 lasts about 1.16 s.
            WarpInstance wi = new WarpInstance(warpPosition, MAXSTRENGTH, radius / 1000f, .6f);
            warpBubbles.AddLast(wi);
        }

        public void LoadContent () {

            warpEffect = content.Load<Effect>("Effects/Warp");
            sBatch = new SpriteBatch(this.GraphicsDevice);

            displacementBuffer = new RenderTarget2D(this.GraphicsDevice,
                GraphicsDevice.PresentationParameters.BackBufferWidth / 2,
                GraphicsDevice.PresentationParameters.BackBufferHeight / 2, 
                false, SurfaceFormat.Color, DepthFormat.None);

            inputTexture = new ResolveTexture2D(this.GraphicsDevice,
                GraphicsDevice.PresentationParameters.BackBufferWidth,
                GraphicsDevice.PresentationParameters.BackBufferHeight,
                1, GraphicsDevice.PresentationParameters.BackBufferFormat);
            
            screenDimensions = new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
        }

        public void UnloadContent() {
            if (warpDisplacementTexture != null)
                warpDisplacementTexture.Dispose();
        }

        public void Update (GameTime gameTime) {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            dt *= 1.2f;
            for(var node = warpBubbles.First; node != null; ) {
                // Next is read before any removal, because a removed node no longer links to the
                // rest of the list.
                var next = node.Next;
                var val = node.Value;

                val.TimeElapse += dt * val.animSpeed;
                // Width closes 5% of the remaining gap on each call, regardless of dt; with
                // maxWidth .5 it is .025 after one update and about .049 after two.
                val.WidthGrowth = val.WidthGrowth + (val.maxWidth - val.WidthGrowth) * 5.0f * 0.01f;
                val.WidthGrowth = MathHelper.Clamp(val.WidthGrowth, 0f, val.maxWidth);
                // A shock bubble fades 1.2 * 6 * .2 = 1.44 per second, so strength .9 lasts about
                // .63 s.
                val.Strength -= dt * 6f * val.animSpeed;
                if (val.Strength < 0f) {
                    node.List.Remove(node);
                    node = next;
                    continue;
                } else
                    val.Strength = MathHelper.Clamp(val.Strength, 0f, MAXSTRENGTH);
                node.Value = val;
                node = next;
            }
        }

        public void Draw(GameTime gameTime) {
            // The finished frame is copied first, because the clear below wipes the back buffer
            // before the distorted copy is drawn.
            GraphicsDevice.ResolveBackBuffer(inputTexture);
            if (inputTexture == null) return;

            RenderDisplacement();

            GraphicsDevice.Clear(Color.Black);
            warpEffect.CurrentTechnique = warpEffect.Techniques["WarpRender"];

            warpEffect.Parameters["warpMap"].SetValue(warpDisplacementTexture);

            EffectPass pass = warpEffect.CurrentTechnique.Passes[0];

            warpEffect.Begin();
            
            sBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            pass.Begin();
            sBatch.Draw(inputTexture, new Rectangle(0, 0, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight), Color.White);
            pass.End();

            sBatch.End();

            warpEffect.End();
        }

        private void RenderDisplacement () {
            // Clearing the buffer to black gives a neutral starting map, so with no bubbles
            // WarpRender receives a blank displacement texture.
            GraphicsDevice.SetRenderTarget(0, displacementBuffer);
            GraphicsDevice.Clear(Color.Black);
            GraphicsDevice.SetRenderTarget(0, null);
            warpDisplacementTexture = displacementBuffer.GetTexture();
            
            foreach (WarpInstance wi  in warpBubbles) {
                GraphicsDevice.SetRenderTarget(0, displacementBuffer);
                warpEffect.CurrentTechnique = warpEffect.Techniques["WarpBuffer"];
                // Growth and centre are scaled by camera zoom, so a bubble keeps its world size on
                // screen.
                warpEffect.Parameters["growth"].SetValue(wi.WidthGrowth * Scene.camera.zoom);

                warpEffect.Parameters["mag"].SetValue(wi.Strength);

                // World position is offset from the camera, zoomed, and moved to screen space,
                // then divided by the viewport size to give texture coordinates the shader can
                // use.
                Vector2 center = ((wi.Center - Scene.camera.K.position) * Scene.camera.zoom) + ScreenManager.centerOfScreen;
                center /= screenDimensions;
                warpEffect.Parameters["center"].SetValue(center);
                warpEffect.Parameters["warpMap"].SetValue(warpDisplacementTexture);

                EffectPass pass = warpEffect.CurrentTechnique.Passes[0];

                warpEffect.Begin();

                sBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

                pass.Begin();
                sBatch.Draw(warpDisplacementTexture, Vector2.Zero, Color.White);
                pass.End();

                sBatch.End();

                warpEffect.End();

                GraphicsDevice.SetRenderTarget(0, null);
                // Each pass adds one bubble on top of the previous map, so the final texture holds
                // every bubble.
                warpDisplacementTexture = displacementBuffer.GetTexture();
                
            }
        }
    }
}
