using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FunGame
{
    /// <summary>
    /// Post-process glow. Resolves the backbuffer, multiplies it by the glow map in blurTarget,
    /// blurs the result at half size in two passes, then combines it with the original scene.
    /// </summary>
    public class GlowComponent : DrawableGameComponent
    {
        private SpriteBatch spriteBatch;

        private Effect bloomExtractEffect;
        private Effect bloomCombineEffect;
        private Effect gaussianBlurEffect;
        private Effect glowMultiplyEffect;
        private Effect trailMultiplyEffect;

        private ResolveTexture2D resolveTarget;
        private RenderTarget2D motionTrailTarget;
        private RenderTarget2D blurTarget;
        private RenderTarget2D renderTarget1;
        private RenderTarget2D renderTarget2;
        /// <summary>
        /// Must hold at least as many entries as the effect's SampleWeights array; it is cut to
        /// that length before SetValue.
        /// </summary>
        private float[] sampleWeights = new float[100];
        private Vector2[] sampleOffsets = new Vector2[100];

        public bool FirstFrame
        {
            get { return firstFrame; }
            set { firstFrame = value; }
        }

        private bool firstFrame = true;
        private GlowSettings settings = GlowSettings.PresetSettings[3];
        public GlowSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public ResolveTexture2D ResolveTarget
        {
            get { return resolveTarget; }
            set { resolveTarget = value; }
        }

        public RenderTarget2D ResolveBlurTarget
        {
            get { return blurTarget; }
            set { blurTarget = value; }
        }

        public RenderTarget2D MotionTrailTarget
        {
            get { return motionTrailTarget; }
            set { motionTrailTarget = value; }
        }

        /// <summary>
        /// Passes for buffers later than this one draw a plain copy without their effect, so
        /// intermediate stages can be inspected.
        /// </summary>
        private IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;
        public IntermediateBuffer ShowBuffer
        {
            get { return showBuffer; }
            set { showBuffer = value; }
        }

        public GlowComponent(Game game) : base(game)
        {
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }
        }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(GraphicsDevice);

            // Load the bloom extract and combine effects.
            this.bloomExtractEffect = this.Game.Content.Load<Effect>("Effects/BloomExtract");
            this.bloomCombineEffect = this.Game.Content.Load<Effect>("Effects/BloomCombine");

            // Look up the resolution and format of our main backbuffer.
            PresentationParameters pp = this.GraphicsDevice.PresentationParameters;

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;

            SurfaceFormat format = pp.BackBufferFormat;

            this.gaussianBlurEffect = this.Game.Content.Load<Effect>("Effects/GaussianBlur");
            this.glowMultiplyEffect = this.Game.Content.Load<Effect>("Effects/GlowMultiply");
            this.trailMultiplyEffect = this.Game.Content.Load<Effect>("Effects/TrailMultiply");

            // Create a texture for reading back the backbuffer contents.
            this.resolveTarget = new ResolveTexture2D(this.GraphicsDevice, width, height,
                                                         1, format);

            // Create two rendertargets for the bloom processing. These are half the
            // size of the backbuffer, in order to minimize fillrate costs. Reducing
            // the resolution in this way doesn't hurt quality, because we are going
            // to be blurring the bloom images in any case.
            width /= 2;
            // Integer halving truncates. A 1365-wide backbuffer gives 682, so blurTarget's width *
            // 2 comes out as 1364.
            height /= 2;
            this.renderTarget1 = new RenderTarget2D(this.GraphicsDevice, width, height,
                                                      false, format, DepthFormat.None);
            this.renderTarget2 = new RenderTarget2D(this.GraphicsDevice, width, height,
                                                      false, format, DepthFormat.None);

            // The glow blur target has to be full-sized.
            this.blurTarget = new RenderTarget2D(this.GraphicsDevice, width * 2, height * 2,
                                                      false, format, DepthFormat.None);

            this.motionTrailTarget = new RenderTarget2D(this.GraphicsDevice, width, height,
                                                      false, format, DepthFormat.None);
        }

        protected override void UnloadContent()
        {
            if (this.resolveTarget != null)
            {
                this.resolveTarget.Dispose();
            }

            if (this.renderTarget1 != null)
            {
                this.renderTarget1.Dispose();
            }

            if (this.renderTarget2 != null)
            {
                this.renderTarget2.Dispose();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = this.GraphicsDevice.Viewport;

            // Resolve the backbuffer
            this.GraphicsDevice.ResolveBackBuffer(this.resolveTarget);

            // glowMap reads whatever blurTarget currently holds. This class never renders into it.
            this.glowMultiplyEffect.Parameters["glowMap"].SetValue(this.blurTarget.GetTexture());
            this.DrawFullscreenQuad
                (this.resolveTarget, this.renderTarget1, this.glowMultiplyEffect, IntermediateBuffer.PreBloom);

            // A step of one texel horizontally. Both half-size targets share dimensions, so
            // renderTarget1's height also serves the vertical pass.
            this.SetBlurEffectParameters
                (1.0f / (float)this.renderTarget1.Width, 0);

            // The passes ping-pong: renderTarget1 to renderTarget2 horizontally, then back to
            // renderTarget1 vertically. The finished blur therefore ends in renderTarget1, which
            // the combine pass reads.
            this.DrawFullscreenQuad
                (this.renderTarget1.GetTexture(), this.renderTarget2, this.gaussianBlurEffect, IntermediateBuffer.BlurredHorizontally);

            this.SetBlurEffectParameters(0, 1.0f / (float)this.renderTarget1.Height);
            this.DrawFullscreenQuad
                (this.renderTarget2.GetTexture(), this.renderTarget1, this.gaussianBlurEffect, IntermediateBuffer.BlurredBothWays);

            // Pass 4: Combine the bloom image with the original scene, using
            // tweakable intensity levels and saturation settings.
            this.GraphicsDevice.SetRenderTarget(0, null);

            EffectParameterCollection parameters = this.bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(this.Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(this.Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(this.Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(this.Settings.BaseSaturation);

            // The combine shader takes the original scene from sampler 1, while SpriteBatch binds
            // the bloom image to sampler 0.
            this.GraphicsDevice.Textures[1] = this.resolveTarget;

            this.DrawFullscreenQuad
                (this.renderTarget1.GetTexture(), viewport.Width, viewport.Height, this.bloomCombineEffect, IntermediateBuffer.FinalResult);

            firstFrame = false;
        }

        /// <summary>
        /// Switching back to the backbuffer resolves the target, which makes its GetTexture
        /// contents valid for the next pass.
        /// </summary>
        private void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
                                       Effect effect, IntermediateBuffer currentBuffer)
        {
            this.GraphicsDevice.SetRenderTarget(0, renderTarget);

            this.DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect, currentBuffer);

            this.GraphicsDevice.SetRenderTarget(0, null);
        }

        private void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
        {
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            Color c = Color.White;
            c.A = 255;
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), c);

            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            spriteBatch.End();
        }

        /// <summary>
        /// With additive blending, an alpha of 200 adds the texture at about 78% strength.
        /// </summary>
        private void DrawMotionTrail(Texture2D texture, int width, int height)
        {
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred,
                              SaveStateMode.None);
            Color c = Color.White;
            c.A = 200;
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), c);
            spriteBatch.End();
        }

        private void DrawFullscreenQuad(Texture2D texture, int width, int height,
                                       Effect effect, IntermediateBuffer currentBuffer)
        {
            // Immediate mode draws the sprite while the effect pass is active. Blend None
            // overwrites the target instead of adding to it.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            // Depends on the enum order PreBloom < ... < FinalResult. With FinalResult, every pass
            // applies its effect.
            if (this.showBuffer >= currentBuffer)
            {
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
            }

            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);

            spriteBatch.End();

            if (this.showBuffer >= currentBuffer)
            {
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
            }
        }

        /// <summary>
        /// Builds a centre tap plus sampleCount / 2 mirrored pairs. With 15 samples there are 7
        /// pairs at 1.5, 3.5, ... 13.5 texels.
        /// </summary>
        private void SetBlurEffectParameters(float dx, float dy)
        {
            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;

            weightsParameter = this.gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = this.gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // The first sample always has a zero offset.
            this.sampleWeights[0] = this.ComputeGaussian(0);
            this.sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = this.sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = this.ComputeGaussian(i + 1);

                this.sampleWeights[i * 2 + 1] = weight;
                this.sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                this.sampleOffsets[i * 2 + 1] = delta;
                this.sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleCount; i++)
            {
                this.sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            // MonoGame sets one element per array entry, so pass exactly sampleCount entries.
            Array.Resize(ref this.sampleWeights, sampleCount);
            Array.Resize(ref this.sampleOffsets, sampleCount);
            weightsParameter.SetValue(this.sampleWeights);
            offsetsParameter.SetValue(this.sampleOffsets);
        }

        /// <summary>
        /// Any constant factor cancels when the weights are normalized, so only BlurAmount's width
        /// matters. BlurAmount must be positive, because zero divides by zero in the exponent.
        /// </summary>
        private float ComputeGaussian(float n)
        {
            float theta = this.Settings.BlurAmount;

            return (float)(1.0 / Math.Sqrt(2.0*Math.PI*theta) * Math.Exp(-(n*n)/((2.0*theta*theta))));
        }

        /// <summary>
        /// The order matters because Draw compares these values with &gt;=.
        /// </summary>
        public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays, 
            FinalResult,
        }
    }
}
