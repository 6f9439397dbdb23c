// Stands in for the XNA 3.1 graphics members that MonoGame 3.8.6 lacks: SpriteBlendMode, SaveStateMode
// and the SpriteBatch.Begin overloads taking them, Effect.Begin/End, EffectPass.Begin/End,
// RenderTarget2D.GetTexture(), GraphicsDevice.SetRenderTarget(int, RenderTarget2D),
// GraphicsDevice.ResolveBackBuffer and ResolveTexture2D. All hand on to MonoGame. As in XNA 3.1, content is
// built without premultiplied alpha, so AlphaBlend is MonoGame's BlendState.NonPremultiplied.
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }

    /// <summary>MonoGame's SpriteBatch saves no device state, as with SaveStateMode.None.</summary>
    public enum SaveStateMode { None, SaveState }

    /// <summary>A texture that GraphicsDevice.ResolveBackBuffer copies the back buffer into.</summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels != 1, format) { }
    }

    public static class Xna31Graphics
    {
        static readonly ConditionalWeakTable<RenderTarget2D, Texture2D> resolved = new ConditionalWeakTable<RenderTarget2D, Texture2D>();
        static Color[] pixels = new Color[0];

        static Color[] Pixels(int count)
        {
            if (pixels.Length < count)
                pixels = new Color[count];
            return pixels;
        }

        static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            return blendMode == SpriteBlendMode.None ? BlendState.Opaque
                : blendMode == SpriteBlendMode.Additive ? BlendState.Additive : BlendState.NonPremultiplied;
        }

        extension(SpriteBatch spriteBatch)
        {
            public void Begin(SpriteBlendMode blendMode)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, ToBlendState(blendMode));
            }

            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
            {
                spriteBatch.Begin(sortMode, ToBlendState(blendMode));
            }

            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
            {
                spriteBatch.Begin(sortMode, ToBlendState(blendMode), null, null, null, null, transformMatrix);
            }
        }

        extension(Effect effect)
        {
            public void Begin() { }

            public void End() { }
        }

        extension(EffectPass pass)
        {
            /// <summary>Applies the pass; in SpriteSortMode.Immediate the next sprite draws with it.</summary>
            public void Begin()
            {
                pass.Apply();
            }

            public void End() { }
        }

        extension(RenderTarget2D renderTarget)
        {
            /// <summary>
            /// As in XNA 3.1, a texture apart from the target, holding what the target held when this
            /// was called; drawing into the target again leaves it unchanged until the next call.
            /// </summary>
            public Texture2D GetTexture()
            {
                Texture2D texture = resolved.GetValue(renderTarget, rt =>
                    new Texture2D(rt.GraphicsDevice, rt.Width, rt.Height, false, rt.Format));
                int count = renderTarget.Width * renderTarget.Height;
                Color[] data = Pixels(count);
                renderTarget.GetData(data, 0, count);
                texture.SetData(data, 0, count);
                return texture;
            }
        }

        extension(GraphicsDevice device)
        {
            /// <summary>Index 0 is the only target the code sets; null is the back buffer.</summary>
            public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
            {
                device.SetRenderTarget(renderTarget);
            }

            public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
            {
                int count = resolveTarget.Width * resolveTarget.Height;
                Color[] data = Pixels(count);
                device.GetBackBufferData(data, 0, count);
                resolveTarget.SetData(data, 0, count);
            }
        }
    }
}
