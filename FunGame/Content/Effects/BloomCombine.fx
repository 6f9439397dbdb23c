// Placeholder: GlowComponent composites the bloom (sampler 0) over the base scene it binds to sampler 1;
// the blurred bloom adds nothing here, so this passes the sharp base scene through, not the sprite texture.
// MonoGame cannot compile effects here; PlaceholderEffectProcessor builds an effect with these
// parameters and techniques whose pixel shader passes the sprite texture through.
float BloomIntensity;
float BaseIntensity;
float BloomSaturation;
float BaseSaturation;
sampler BaseSampler : register(s1);

float4 PassThrough(float4 color : COLOR0, float2 uv : TEXCOORD0) : COLOR0
{
    return tex2D(BaseSampler, uv) * color;
}

technique BloomCombine { pass Pass1 { PixelShader = compile ps_2_0 PassThrough(); } }
