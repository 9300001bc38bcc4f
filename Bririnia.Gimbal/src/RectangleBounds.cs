/*
 * Holds an axis-aligned box as four public edges, and Height is positive when Bottom is greater
 * than Top. Corners, size and a negated centre are derived from these edges. Translate and both
 * PushOut overloads return new boxes and leave the original untouched. Because PushOut grows a box
 * to take in a point or a shifted second box, repeated calls build up a bounding box.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    [Serializable]
    public sealed class RectangleBounds
    {
        public RectangleBounds()
        {
        }

        public RectangleBounds(float inLeft, float inRight, float inTop, float inBottom)
        {
            Left = inLeft;
            Right = inRight;
            Top = inTop;
            Bottom = inBottom;
        }

        public float Left;

        public float Right;

        public float Top;

        public float Bottom;

        public Vector2 TopLeftDimensions
        {
            get
            {
                // Gives width and height: Left 2, Right 10, Top 1, Bottom 5 gives (8, 4).
                return new Vector2(Right - Left, Bottom - Top);
            }
        }

        public Vector2 TopLeftPosition
        {
            get
            {
                return new Vector2(Left, Top);
            }
        }

        public Vector2 TopRightPosition
        {
            get
            {
                return new Vector2(Right, Top);
            }
        }

        public Vector2 BottomRightPosition
        {
            get
            {
                return new Vector2(Right, Bottom);
            }
        }

        public Vector2 BottomLeftPosition
        {
            get
            {
                return new Vector2(Left, Bottom);
            }
        }

        public Vector2 CenterPosition
        {
            get
            {
                // The negated midpoint, which callers rely on: Left 2, Right 10, Top 1, Bottom 5
                // gives (-6, -3). Added to a camera's screen centre it puts the bounds' middle
                // there, and the parts bin negates it back into a sprite origin.
                return new Vector2((Left + Right) / -2.0f, (Bottom + Top) / -2.0f);
            }
        }

        public float Width { get { return -Left + Right; } }

        public float Height { get { return -Top + Bottom; } }

        /// <summary>
        /// True only when both sizes are exactly zero, as for a default-constructed box. A line
        /// with zero width but some height is not zero.
        /// </summary>
        public bool IsZero { get { return Width == 0 && Height == 0; } }

        public RectangleBounds Translate(Vector2 amount)
        {
            return new RectangleBounds(Left + amount.X, Right + amount.X, Top + amount.Y, Bottom + amount.Y);
        }

        /// <summary>
        /// Each edge moves only outward. With Left 0, Right 4, Top 0, Bottom 2 and the spot (6,
        /// -1), the result has Right 6 and Top -1, and the other edges stay as they were.
        /// </summary>
        public RectangleBounds PushOut(Vector2 spot)
        {
            RectangleBounds result = new RectangleBounds(Left, Right, Top, Bottom);

            if (spot.X < result.Left) result.Left = spot.X;

            if (spot.X > result.Right) result.Right = spot.X;

            if (spot.Y < result.Top) result.Top = spot.Y;
            
            if (spot.Y > result.Bottom) result.Bottom = spot.Y;

            return result;
        }

        /// <summary>
        /// Shifts each edge of overlay by offset and pushes out by it, so the result covers both
        /// this box and the moved overlay; overlay itself is not changed.
        /// </summary>
        public RectangleBounds PushOut(RectangleBounds overlay, Vector2 offset)
        {
            RectangleBounds result = new RectangleBounds(Left, Right, Top, Bottom);

            if (overlay.Left + offset.X < result.Left) result.Left = overlay.Left + offset.X;

            if (overlay.Right + offset.X > result.Right) result.Right = overlay.Right + offset.X;

            if (overlay.Top + offset.Y < result.Top) result.Top = overlay.Top + offset.Y;

            if (overlay.Bottom + offset.Y > result.Bottom) result.Bottom = overlay.Bottom + offset.Y;


            return result;
        }

        public override string ToString()
        {
            return "Left:" + Left + " Right:" + Right + " Top:" + Top + " Bottom:" + Bottom;
        }
    }
}
