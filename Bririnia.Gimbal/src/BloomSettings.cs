namespace Bririnia.Gimbal.BloomPostprocess
{
    /// <summary>
    /// One bloom look: how bright a pixel must be to glow, how far the glow spreads, and the
    /// strength and saturation of the glow and of the original image.
    /// </summary>
    public sealed class BloomSettings
    {
        public readonly string Name;
        public readonly float BloomThreshold;
        public readonly float BlurAmount;
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        public BloomSettings(string name, float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        /// <summary>
        /// The looks the settings screen can choose from; the first is the one the game starts
        /// with.
        /// </summary>
        public static readonly BloomSettings[] PresetSettings =
        {
            new BloomSettings("Good", 0.25f, 4, 1.25f, 1, 1, 1),
        };
    }
}
