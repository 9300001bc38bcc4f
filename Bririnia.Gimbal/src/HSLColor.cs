/*
 * Converts between Color's RGB bytes and hue, saturation and lightness, all three scaled to 0 to
 * 255 instead of fractions. Every write goes through WrapHue or Clamp, in the constructor and in
 * the property setters, so Adjust can add offsets freely and still produce a valid colour. Both
 * casts work on 0 to 1 fractions internally and scale by 255 only at the end.
 */
using System;

using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A colour as hue, saturation and lightness, each on a 0 to 255 scale, converted to and from
    /// Color. The alpha is carried through unchanged.
    /// </summary>
    public struct HSLColor
    {
        private float mHue;
        private float mSaturation;
        private float mLuminosity;
        private byte mAlpha;

        public HSLColor(float hue, float saturation, float luminosity, byte alpha)
        {
            mHue = WrapHue(hue);
            mSaturation = Clamp(saturation);
            mLuminosity = Clamp(luminosity);
            mAlpha = alpha;
        }

        public float Hue
        {
            get { return mHue; }
            // Hue wraps instead of clamping because it goes round the colour wheel, so 255 comes
            // back to 0.
            set { mHue = WrapHue(value); }
        }

        public float Saturation
        {
            get { return mSaturation; }
            set { mSaturation = Clamp(value); }
        }

        public float Luminosity
        {
            get { return mLuminosity; }
            set { mLuminosity = Clamp(value); }
        }

        /// <summary>
        /// Shifts a colour's hue (wrapping round), saturation and lightness (clamped) by the given
        /// amounts on the 0 to 255 scale.
        /// </summary>
        public static Color Adjust(Color color, float hue, float saturation, float luminosity)
        {
            HSLColor hsl = (HSLColor)color;
            // The setters do the limiting: hue 250 + 20 wraps to 15, while saturation 240 + 40
            // stops at 255.
            hsl.Hue += hue;
            hsl.Saturation += saturation;
            hsl.Luminosity += luminosity;
            return (Color)hsl;
        }

        public static explicit operator HSLColor(Color color)
        {
            float r = color.R / 255f;
            float g = color.G / 255f;
            float b = color.B / 255f;
            float max = Math.Max(r, Math.Max(g, b));
            float min = Math.Min(r, Math.Min(g, b));
            // Pure red (255, 0, 0) gives max 1, min 0, l 0.5 and d 1. Since l is not above 0.5, s
            // = 1 / 1 = 1, and because max is r, h is 0. The result is hue 0, saturation 255,
            // lightness 127.5.
            float l = (max + min) / 2f;
            float h = 0f;
            float s = 0f;
            float d = max - min;
            // For greys max equals min, so d is 0 and hue and saturation stay 0; the check also
            // avoids dividing by d.
            if (d > 0f)
            {
                s = l > 0.5f ? d / (2f - max - min) : d / (max + min);
                // The largest channel picks the sector, in sixths of the wheel: red near 0, green
                // near 2, blue near 4. The + 6 lifts a negative red-sector value into 0 to 6. Pure
                // green gives (0 - 0) / 1 + 2 = 2, and 2 / 6 * 255 = 85.
                if (max == r)
                    h = (g - b) / d + (g < b ? 6f : 0f);
                else if (max == g)
                    h = (b - r) / d + 2f;
                else
                    h = (r - g) / d + 4f;
                h /= 6f;
            }
            return new HSLColor(h * 255f, s * 255f, l * 255f, color.A);
        }

        public static explicit operator Color(HSLColor hsl)
        {
            float h = hsl.mHue / 255f;
            float s = hsl.mSaturation / 255f;
            float l = hsl.mLuminosity / 255f;
            float r = l, g = l, b = l;
            // With saturation 0, every channel equals l.
            if (s > 0f)
            {
                // q and p are the highest and lowest channel levels, and both stay within 0 to 1,
                // so every channel does too. Converting (0, 255, 127.5) back: l 0.5 and s 1 give q
                // 1 and p 0. Red's t is 1/3, which gives q, so 255. Green's t is 0, which gives p,
                // so 0. Blue's t is -1/3, wrapped to 2/3, which also gives p, so 0.
                float q = l < 0.5f ? l * (1f + s) : l + s - l * s;
                float p = 2f * l - q;
                r = HueToChannel(p, q, h + 1f / 3f);
                g = HueToChannel(p, q, h);
                b = HueToChannel(p, q, h - 1f / 3f);
            }
            // Math.Round on a double rounds halves to even by default, so 127.5 becomes 128 and
            // 126.5 becomes 126.
            return new Color((byte)Math.Round(r * 255f), (byte)Math.Round(g * 255f), (byte)Math.Round(b * 255f), hsl.mAlpha);
        }

        private static float HueToChannel(float p, float q, float t)
        {
            // h lies in 0 to 1, so t arrives at most 1/3 outside that range, and one shift is
            // enough.
            if (t < 0f) t += 1f;
            if (t > 1f) t -= 1f;
            // The channel rises linearly from p to q over the first sixth, holds at q up to one
            // half, falls back to p by two thirds, and stays at p after that.
            if (t < 1f / 6f) return p + (q - p) * 6f * t;
            if (t < 0.5f) return q;
            if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
            return p;
        }

        private static float WrapHue(float hue)
        {
            // C#'s % keeps the sign of the left operand, so -20 % 255 is -20, which becomes 235.
            hue %= 255f;
            return hue < 0f ? hue + 255f : hue;
        }

        private static float Clamp(float value)
        {
            return Math.Max(0f, Math.Min(255f, value));
        }
    }
}
