/*
 * Holds the five numbers of one glow look, fixed at construction in readonly fields, plus a table
 * of five presets that is picked from by index.
 */
namespace FunGame
{
    /// <summary>
    /// Intensity, saturation and blur of the glow pass (GlowComponent).
    /// </summary>
    public class GlowSettings
    {
        public readonly float BlurAmount;
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        /// <summary>
        /// The arguments follow the field order, so a preset row reads blur, bloom intensity, base
        /// intensity, bloom saturation, base saturation; the Saturated row (4, 2, 1, 2, 0) has blur
        /// 4, bloom intensity 2 and base saturation 0.
        /// </summary>
        public GlowSettings(float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        // Default, Soft, Saturated, Glow (the one GlowComponent uses), Blurry.
        public static GlowSettings[] PresetSettings =
        {
            new GlowSettings(4, 1.25f, 1, 1, 1),
            new GlowSettings(3, 1, 1, 1, 1),
            new GlowSettings(4, 2, 1, 2, 0),
            new GlowSettings(3, 1.5f, 1, 1.2f, 1),
            new GlowSettings(2, 1, 0.1f, 1, 1),
        };
    }
}
