using System;

using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A matrix of directional vectors that describe an input-to-output mapping function.
    /// Includes a bilinear interpolator to find values on the fly.
    /// </summary>
    public class BilinearField
    {
        #region Member Variables

        /// <summary>
        /// The width of the data field, in cells (not points)
        /// </summary>
        private int mWidthCells;

        /// <summary>
        /// The height of the data field, in cells (not points)
        /// </summary>
        private int mHeightCells;

        /// <summary>
        /// The width of the data field, in points (not cells)
        /// </summary>
        private int mWidthPoints;

        /// <summary>
        /// The height of the data field, in points (not cells)
        /// </summary>
        private int mHeightPoints;

        /// <summary>
        /// The actual direction vectors associated with each point.
        /// </summary>
        private Vector2[] mGridData;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the data point at the given index.
        /// </summary>
        /// <param name="i">The index of the point.</param>
        /// <returns>Returns the data point at the index.</returns>
        public Vector2 this[int i]
        {
            get { return GetDataPoint(i); }
            set { SetDataPoint(i, value); }
        }

        /// <summary>
        /// Gets the width of the field in cells.
        /// </summary>
        public int Width { get { return mWidthCells; } }

        /// <summary>
        /// Gets the height of the field in cells.
        /// </summary>
        public int Height { get { return mHeightCells; } }


        /// <summary>
        /// Gets the count of variables.
        /// </summary>
        /// <remarks>width_p x height_p</remarks>
        public int Count { get { return mWidthPoints * mHeightPoints; } }


        #endregion

        /// <summary>
        /// Constructs a new BilinearField with the given number of cells.
        /// </summary>
        /// <param name="width">The width of the data field in cells.</param>
        /// <param name="height">The height of the data field in cells.</param>
        /// <remarks>Width and height are the number of cells, NOT POINTS.</remarks>
        #region Public Methods

        public BilinearField(int width, int height)
        {
            // Width and height count cells; the grid stores one more point than cells on each
            // axis, so a 4x4 field holds 5x5 = 25 points.
            mWidthCells = width;
            mHeightCells = height;

            mWidthPoints = width + 1;
            mHeightPoints = height + 1;

            // Storage is row-major over points, not cells, which is why Count uses the point
            // dimensions.
            mGridData = new Vector2[mWidthPoints * mHeightPoints];


            // Starts as the identity map: point (x, y) holds (x/width, y/height), so BiLerp
            // returns its clamped input until points are changed. A zero width or height divides
            // by zero here.
            for (int x = 0; x < mWidthPoints; x++)
            {
                for (int y = 0; y < mHeightPoints; y++)
                {
                    SetDataPoint(GetIndex(x, y), new Vector2((float)x / (float)mWidthCells,
                        (float)y / (float)mHeightCells));
                }
            }

        }

        /// <summary>
        /// Gets the raw data point at the given index.
        /// </summary>
        /// <param name="index">The index of the data point.</param>
        /// <returns>Returns the data point at that index.</returns>
        public Vector2 GetDataPoint(int index)
        {
            return mGridData[index];
        }

        /// <summary>
        /// Changes the value of a data point, given an index.
        /// </summary>
        /// <param name="index">The index of the data point.</param>
        /// <param name="mapToPoint">The vector of the data point.</param>
        public void SetDataPoint(int index, Vector2 mapToPoint)
        {
            mGridData[index] = mapToPoint;
        }

        /// <summary>
        /// Gets an index value, given an X/Y coordinate.
        /// </summary>
        /// <param name="x">The X coordinate of the index.</param>
        /// <param name="y">The Y coordinate of the index.</param>
        /// <returns>Returns the index.</returns>
        public int GetIndex(int x, int y)
        {
            // Row-major: with 4 cells wide (5 points), (2, 3) maps to 2 + 3*5 = 17. No bounds
            // check, so x past the row end wraps into the next row.
            return x + (y * mWidthPoints);
        }

        /// <summary>
        /// Multiplies all the values in the BilinearField by a scale.
        /// </summary>
        /// <param name="scale">The amount to multiply each vector by.</param>
        public void ReScale(float scale)
        {
            for (int i = 0; i < Count; i++)
            {
                mGridData[i] = mGridData[i] * scale;
            }
        }

        /// <summary>
        /// Gets an input vector, given the output mapping vector.
        /// </summary>
        /// <param name="mapFromPoint">The point in the key array to find.</param>
        /// <returns>The value mapped to by that input.</returns>
        public Vector2 GetDataPoint(Vector2 mapFromPoint)
        {
            // Scales the 0..1 input to point coordinates; with 4 cells, 0.5 becomes 2.
            mapFromPoint *= new Vector2(mWidthCells, mHeightCells);

            // Rounds to one decimal place, and the int cast then truncates toward zero, so 2.96
            // gives 3 but 2.94 gives 2. Input outside 0..1 is not clamped and can index past the
            // array.
            int x = (int)Math.Round(mapFromPoint.X, 1, MidpointRounding.AwayFromZero);
            int y = (int)Math.Round(mapFromPoint.Y, 1, MidpointRounding.AwayFromZero);

            int i = GetIndex(x, y);

            return mGridData[i];
        }

        /// <summary>
        /// Sets a data point, given the input mapping vector.
        /// </summary>
        /// <param name="mapFromPoint">The input vector to calculate the index from.</param>
        /// <param name="mapToPoint">The value to set at that index.</param>
        public void SetDataPoint(Vector2 mapFromPoint, Vector2 mapToPoint)
        {
            // Same lookup as GetDataPoint(Vector2), so a value set here is read back from the same
            // index.
            mapFromPoint *= new Vector2(mWidthCells, mHeightCells);
            
            int x = (int)Math.Round(mapFromPoint.X, 1, MidpointRounding.AwayFromZero);
            int y = (int)Math.Round(mapFromPoint.Y, 1, MidpointRounding.AwayFromZero);

            int i = GetIndex(x, y);

            mGridData[i] = mapToPoint;
        }

        /// <summary>
        /// Conducts BiLinear interpolation of the BilinearField, given an input vector.
        /// </summary>
        /// <param name="inPoint">The input vector in the input space.</param>
        /// <returns>The interpolated output vector.</returns>
        public Vector2 BiLerp(Vector2 inPoint)
        {
            // Clamping to 0..1 keeps all four corner indices inside the grid.
            if (inPoint.X < 0f) { inPoint = new Vector2(0f, inPoint.Y); }
            if (inPoint.X > 1f) { inPoint = new Vector2(1f, inPoint.Y); }

            if (inPoint.Y < 0f) { inPoint = new Vector2(inPoint.X, 0f); }
            if (inPoint.Y > 1f) { inPoint = new Vector2(inPoint.X, 1f); }

            //After conducting this step, the input point now has a domain:range of (0, 0) => (width, height)
            inPoint *= new Vector2(mWidthCells, mHeightCells);

            //This effectively is rounding down
            int x1 = (int)Math.Floor(inPoint.X);
            // On an exact grid line floor equals ceiling, so both corners are the same point.
            int x2 = (int)Math.Ceiling(inPoint.X);

            int y1 = (int)Math.Floor(inPoint.Y);
            int y2 = (int)Math.Ceiling(inPoint.Y);


            // The (x2 - x1) factor is 1 between points and 0 on a grid line, where the weight is
            // then forced to zero to match the collapsed corners. For 2.25, x1 = 2, x2 = 3, weight
            // 0.25.
            float XRemainder = (inPoint.X - x1) * (x2 - x1);
            float YRemainder = (inPoint.Y - y1) * (y2 - y1);


            Vector2 Vn = mGridData[GetIndex(x1, y1)];
            Vector2 Vnm = mGridData[GetIndex(x2, y1)];

            Vector2 Vn1 = mGridData[GetIndex(x1, y2)];
            Vector2 Vn1m = mGridData[GetIndex(x2, y2)];

            // Blends along X on the lower and upper rows, then along Y between the two results.
            return (1 - YRemainder) * ((XRemainder * Vnm) + ((1 - XRemainder) * Vn)) + YRemainder * (XRemainder * Vn1m + ((1 - XRemainder) * Vn1));
        }
        /// <summary>
        /// Conducts BiLinear interpolation of the BilinearField, given an input vector.
        /// </summary>
        /// <param name="inPoint">The input vector in the input space.</param>
        /// <returns>The interpolated HEADING vector.</returns>
        public float BiLerpAngle(Vector2 inPoint)
        {
            // Same clamping and corner lookup as BiLerp; only the combination at the end differs.
            if (inPoint.X < 0f) { inPoint = new Vector2(0f, inPoint.Y); }
            if (inPoint.X > 1f) { inPoint = new Vector2(1f, inPoint.Y); }

            if (inPoint.Y < 0f) { inPoint = new Vector2(inPoint.X, 0f); }
            if (inPoint.Y > 1f) { inPoint = new Vector2(inPoint.X, 1f); }


            //After conducting this step, the input point now has a domain:range of (0, 0) => (width, height)
            inPoint *= new Vector2(mWidthCells, mHeightCells);

            //This effectively is rounding down
            int x1 = (int)Math.Floor(inPoint.X);
            int x2 = (int)Math.Ceiling(inPoint.X);

            int y1 = (int)Math.Floor(inPoint.Y);
            int y2 = (int)Math.Ceiling(inPoint.Y);

            float XRemainder = (inPoint.X - x1) * (x2 - x1);
            float YRemainder = (inPoint.Y - y1) * (y2 - y1);

            Vector2 Vn = mGridData[GetIndex(x1, y1)];
            Vector2 Vnm = mGridData[GetIndex(x2, y1)];

            Vector2 Vn1 = mGridData[GetIndex(x1, y2)];
            Vector2 Vn1m = mGridData[GetIndex(x2, y2)];

            // S1 and S2 blend the left and right columns along Y; S3 and S4 blend the lower and
            // upper rows along X.
            Vector2 S1 = Utility.Lerp(Vn, Vn1, YRemainder);
            Vector2 S2 = Utility.Lerp(Vnm, Vn1m, YRemainder);

            Vector2 S3 = Utility.Lerp(Vn, Vnm, XRemainder);
            Vector2 S4 = Utility.Lerp(Vn1, Vn1m, XRemainder);

            // The row difference plus the column difference turned a quarter turn gives one
            // direction vector, which is returned as an angle.
            return Utility.GetAngle((S3 - S4) + Utility.Rotate(S1 - S2, (float)Math.PI * 0.5f));
        }

        #endregion


        #region Bespoke

        /// <summary>
        /// This method prints the data points to code format. Useful for easy pasting into a method
        /// to save files.
        /// </summary>
        /// <param name="biFieldName">The string name of the BilinearField variable.</param>
        internal void PrintToCode(string biFieldName)
        {
            for (int i = 0; i < mGridData.Length; i++)
            {
                // The "R" format keeps the full value, so pasted code restores the same points.
                System.Console.WriteLine(biFieldName + ".SetDataPoint(" +
                    i + ", new Vector2(" + mGridData[i].X.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "f, " + mGridData[i].Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "f));");
            }
        }

        #endregion
    }
}
