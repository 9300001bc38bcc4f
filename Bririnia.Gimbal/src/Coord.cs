/*
 * Holds an integer X/Y pair that is built directly or by truncating a Vector2. It can be added
 * component-wise, turned back into a Vector2 and compared by value.
 */
using System;

using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    [Serializable]
    public struct Coord
    {
        public Coord(int inX, int inY)
        {
            mX = inX;
            mY = inY;
        }

        /// <summary>
        /// Each cast truncates toward zero, so the vector (2.7, -1.5) becomes the coord (2, -1),
        /// and the fractional part is lost for good.
        /// </summary>
        public Coord(Vector2 vector)
        {
            mX = (int)vector.X;
            mY = (int)vector.Y;
        }

        public int X { get { return mX; } set { mX = value; } }

        public int Y { get { return mY; } set { mY = value; } }

        public static Coord operator +(Coord a, Coord b)
        {
            return new Coord(a.X + b.X, a.Y + b.Y);
        }

        internal Vector2 ToVector()
        {
            return new Vector2(mX, mY);
        }

        public override bool Equals(object obj)
        {
            Coord thatObj = (Coord)obj;
            // Two coords are equal only when both X and Y match.
            return (X == thatObj.X) && (Y == thatObj.Y);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private int mX;
        private int mY;
    }
}
