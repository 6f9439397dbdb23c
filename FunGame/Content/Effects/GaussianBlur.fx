// Placeholder: GlowComponent blurs horizontally, then vertically; 15 taps.
// MonoGame cannot compile effects here; PlaceholderEffectProcessor builds an effect with these
// parameters and techniques whose pixel shader passes the sprite texture through.
float SampleWeights[15];
float2 SampleOffsets[15];
sampler TextureSampler : register(s0);

float4 PassThrough(float4 color : COLOR0, float2 uv : TEXCOORD0) : COLOR0
{
    return tex2D(TextureSampler, uv) * color;
}

technique GaussianBlur { pass Pass1 { PixelShader = compile ps_2_0 PassThrough(); } }
