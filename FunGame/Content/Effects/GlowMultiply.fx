// Placeholder: GlowComponent draws the resolved scene through it.
// MonoGame cannot compile effects here; PlaceholderEffectProcessor builds an effect with these
// parameters and techniques whose pixel shader passes the sprite texture through.
texture glowMap;
sampler TextureSampler : register(s0);

float4 PassThrough(float4 color : COLOR0, float2 uv : TEXCOORD0) : COLOR0
{
    return tex2D(TextureSampler, uv) * color;
}

technique GlowMultiply { pass Pass1 { PixelShader = compile ps_2_0 PassThrough(); } }
