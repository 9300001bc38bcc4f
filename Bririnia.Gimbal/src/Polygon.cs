/*
 * Holds an ordered outline of points, parsed from an "x,y|x,y" string or copied from another
 * polygon. It keeps its axis-aligned bounding box in step after every change made through its own
 * methods. Rotate and Scale transform all points about a centre, and TestPointInside uses the
 * even-odd rule. GetRandomPointInside samples the bounding box until a sample lands inside, and
 * GetRandomPathInside repeats that until the straight line from a start point crosses no edge.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A closed outline of world points (a carrier flight zone), given as "x,y|x,y|...", with its
    /// bounding box kept in BoundsPos and BoundsDims.
    /// </summary>
    [Serializable]
    public sealed class Polygon
    {
        /// <summary>
        /// Order matters: each point forms an edge with the next, and the last point joins back to
        /// the first.
        /// </summary>
        private List<Vector2> mPoints = new List<Vector2>();
        private Vector2 mBoundsPos;
        private Vector2 mBoundsDims;

        public Polygon()
        {
        }

        public Polygon(string points)
        {
            // Each '|' piece must hold an 'x,y' pair; InvariantCulture makes '.' the decimal mark
            // whatever the machine's locale.
            foreach (string pair in points.Split('|'))
            {
                string[] xy = pair.Split(',');
                mPoints.Add(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
            }
            UpdateBounds();
        }

        public Polygon(Polygon other)
        {
            // Vector2 is a struct, so the new list holds its own copies, and rotating one polygon
            // leaves the other unchanged.
            mPoints.AddRange(other.mPoints);
            UpdateBounds();
        }

        public List<Vector2> Points
        {
            // Returns the live list. Editing it directly does not call UpdateBounds, so BoundsPos
            // and BoundsDims keep their old values until the next Add, Rotate or Scale.
            get { return mPoints; }
        }

        public Vector2 BoundsPos
        {
            get { return mBoundsPos; }
        }

        public Vector2 BoundsDims
        {
            get { return mBoundsDims; }
        }

        public void Add(Vector2 point)
        {
            mPoints.Add(point);
            UpdateBounds();
        }

        public bool CheckIsValid()
        {
            // Fewer than three points cannot enclose an area.
            return mPoints.Count >= 3;
        }

        public void Rotate(float angle, Vector2 center)
        {
            for (int i = 0; i < mPoints.Count; i++)
            {
                mPoints[i] = Utility.Rotate(mPoints[i], center, angle);
            }
            UpdateBounds();
        }

        public void Scale(float amount, Vector2 center)
        {
            for (int i = 0; i < mPoints.Count; i++)
            {
                mPoints[i] = Utility.Scale(mPoints[i], center, amount);
            }
            UpdateBounds();
        }

        /// <summary>
        /// Even-odd test: a ray to the right crosses the outline an odd number of times.
        /// </summary>
        public bool TestPointInside(Vector2 point)
        {
            bool inside = false;
            // j trails i by one and starts at the last point, so the first pass tests the closing
            // edge from the last point to the first.
            for (int i = 0, j = mPoints.Count - 1; i < mPoints.Count; j = i++)
            {
                Vector2 a = mPoints[i];
                Vector2 b = mPoints[j];
                // The division is only reached when a and b lie on opposite sides of point.Y, so
                // their Y values differ and b.Y - a.Y is never zero. For an empty list the loop
                // does not run and the result is false.
                if ((a.Y > point.Y) != (b.Y > point.Y) &&
                    point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        public Vector2 GetRandomPointInside()
        {
            Vector2 point = mBoundsPos + mBoundsDims / 2f;
            // At most 100 samples are taken; if none lands inside, the last sample is returned
            // even though it lies outside.
            for (int tries = 0; tries < 100; tries++)
            {
                point = Utility.GetRandomRectangleVector(mBoundsPos, mBoundsDims);
                if (TestPointInside(point))
                {
                    break;
                }
            }
            return point;
        }

        /// <summary>
        /// A random inside point that can be reached from start in a straight line without
        /// crossing the outline.
        /// </summary>
        public Vector2 GetRandomPathInside(Vector2 start)
        {
            Vector2 point = GetRandomPointInside();
            // Up to 20 further samples are taken; after that, the last one is returned whether or
            // not its path crosses an edge.
            for (int tries = 0; tries < 20 && CrossesOutline(start, point); tries++)
            {
                point = GetRandomPointInside();
            }
            return point;
        }

        private bool CrossesOutline(Vector2 a, Vector2 b)
        {
            for (int i = 0, j = mPoints.Count - 1; i < mPoints.Count; j = i++)
            {
                if (Utility.SegmentToSegmentIntersect(a, b, mPoints[j], mPoints[i]))
                {
                    return true;
                }
            }
            return false;
        }

        private void UpdateBounds()
        {
            if (mPoints.Count == 0)
            {
                mBoundsPos = Vector2.Zero;
                mBoundsDims = Vector2.Zero;
                return;
            }
            // Example: points (0,0), (4,1) and (2,-3) give min (0,-3) and max (4,1), so BoundsPos
            // is (0,-3) and BoundsDims is (4,4).
            Vector2 min = mPoints[0];
            Vector2 max = mPoints[0];
            foreach (Vector2 p in mPoints)
            {
                min = new Vector2(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y));
                max = new Vector2(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y));
            }
            mBoundsPos = min;
            mBoundsDims = max - min;
        }
    }
}
