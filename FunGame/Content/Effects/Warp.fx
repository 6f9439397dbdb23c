// Placeholder: WarpBuffer accumulates the bubbles into warpMap; WarpRender distorts the scene by it.
// MonoGame cannot compile effects here; PlaceholderEffectProcessor builds an effect with these
// parameters and techniques whose pixel shader passes the sprite texture through.
float growth;
float mag;
float2 center;
texture warpMap;
sampler TextureSampler : register(s0);

float4 PassThrough(float4 color : COLOR0, float2 uv : TEXCOORD0) : COLOR0
{
    return tex2D(TextureSampler, uv) * color;
}

technique WarpBuffer { pass Pass1 { PixelShader = compile ps_2_0 PassThrough(); } }
technique WarpRender { pass Pass1 { PixelShader = compile ps_2_0 PassThrough(); } }
