/*
 * Holds a mutable 2D segment between two points and works out its unit direction and length on
 * demand.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Bririnia.Gimbal
{
    public sealed class LineSegment
    {
        private Vector2 mStartPoint;
        private Vector2 mEndPoint;

        public LineSegment(Vector2 startPoint, Vector2 endPoint)
        {
            mStartPoint = startPoint;
            mEndPoint = endPoint;
        }

        /// <summary>
        /// Recomputed on each get from end minus start through Utility.SafeNormalize, so it follows
        /// any later change to either point.
        /// </summary>
        public Vector2 Direction
        {
            get
            {
                var dir = mEndPoint - mStartPoint;
                dir = Utility.SafeNormalize(dir);
                return dir;
            }
        }

        /// <summary>
        /// Distance between the two points; the order of subtraction does not change it.
        /// </summary>
        public float Length
        {
            get
            {
                return (mStartPoint - mEndPoint).Length();
            }
        }

        public Vector2 StartPoint
        {
            get
            {
                return mStartPoint;
            }
            set
            {
                mStartPoint = value;
            }
        }

        public Vector2 EndPoint
        {
            get
            {
                return mEndPoint;
            }
            set
            {
                mEndPoint = value;
            }
        }
    }
}
