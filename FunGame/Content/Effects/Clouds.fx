// Placeholder: Starfield draws the cloud layer through it.
// MonoGame cannot compile effects here; PlaceholderEffectProcessor builds an effect with these
// parameters and techniques whose pixel shader passes the sprite texture through.
float2 Position;
float4 Color1;
float4 Color2;
sampler TextureSampler : register(s0);

float4 PassThrough(float4 color : COLOR0, float2 uv : TEXCOORD0) : COLOR0
{
    return tex2D(TextureSampler, uv) * color;
}

technique Clouds { pass Pass1 { PixelShader = compile ps_2_0 PassThrough(); } }
