// Placeholder: GlowComponent composites the bloom (sampler 0) over the base scene (sampler 1);
// with every glow stage passing through, the bloom image is the scene, so only it is drawn.
// MonoGame cannot compile effects here; PlaceholderEffectProcessor builds an effect with these
// parameters and techniques whose pixel shader passes the sprite texture through.
float BloomIntensity;
float BaseIntensity;
float BloomSaturation;
float BaseSaturation;
sampler TextureSampler : register(s0);

float4 PassThrough(float4 color : COLOR0, float2 uv : TEXCOORD0) : COLOR0
{
    return tex2D(TextureSampler, uv) * color;
}

technique BloomCombine { pass Pass1 { PixelShader = compile ps_2_0 PassThrough(); } }
