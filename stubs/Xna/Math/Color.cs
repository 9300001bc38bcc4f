// Stands in for XNA Framework 3.1 (part): Graphics.Color, 8-bit RGBA.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        /// <summary>
        /// Plain public fields here; XNA 3.1 keeps one packed value and exposes R, G, B and A as
        /// properties over it.
        /// </summary>
        public byte R, G, B, A;

        public Color(byte r, byte g, byte b) { R = r; G = g; B = b; A = 255; }
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { R = Pack(r); G = Pack(g); B = Pack(b); A = Pack(a); }
        public Color(Color rgb, byte a) { R = rgb.R; G = rgb.G; B = rgb.B; A = a; }
        public Color(Color rgb, float a) { R = rgb.R; G = rgb.G; B = rgb.B; A = Pack(a); }

        static byte Pack(float v)
        {
            if (v <= 0f) return 0;
            if (v >= 1f) return 255;
            return (byte)(v * 255f + 0.5f);
        }

        /// <summary>
        /// Only nine named colors exist here, against XNA's full named set.
        /// </summary>
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0, 255); } }
        public static Color Orange { get { return new Color(255, 165, 0, 255); } }
        public static Color Violet { get { return new Color(238, 130, 238, 255); } }
        public static Color Indigo { get { return new Color(75, 0, 130, 255); } }

        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public bool Equals(Color other) { return this == other; }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return (A << 24) | (R << 16) | (G << 8) | B; }
        public override string ToString() { return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}"; }
    }
}
