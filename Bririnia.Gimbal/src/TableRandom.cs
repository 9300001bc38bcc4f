/*
 * An IRandom that replays fixed tables instead of generating values. Next_i and Next_f each
 * advance their own cursor through the int or float list and keep it within 0 to Count - 1 using
 * Utility.Wrap. The two cursors are separate, so int calls never shift the float sequence or the
 * reverse, and a single lock guards both. The cursors can also be set directly through IntCursor
 * and FloatCursor.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.IO.Compression;

namespace Bririnia.Gimbal
{
    public sealed class TableRandom : IRandom
    {

        private int mFloatIndex = 0;
        private int mIntIndex = 0;
        private List<float> mFloats;
        private List<int> mInts;
        private object mLock = new object();

        /// <summary>
        /// Both tables start empty here; a Next_i or Next_f call before any values exist indexes an
        /// empty list and throws ArgumentOutOfRangeException.
        /// </summary>
        public TableRandom()
        {
            mFloats = new List<float>();
            mInts = new List<int>();
        }

        /// <summary>
        /// The arrays are copied into new lists, so later changes to iVals or fVals do not reach
        /// the tables.
        /// </summary>
        public TableRandom(int[] iVals, float[] fVals)
        {
            mFloats = new List<float>(fVals);
            mInts = new List<int>(iVals);
        }

        public int IntCursor
        {
            get
            {
                return mIntIndex;
            }

            set
            {
                mIntIndex = value;
                mIntIndex = Utility.Wrap(mIntIndex, 0, mInts.Count - 1);
            }
        }

        public int FloatCursor
        {
            get
            {
                return mFloatIndex;
            }

            set
            {
                mFloatIndex = value;
                mFloatIndex = Utility.Wrap(mFloatIndex, 0, mFloats.Count - 1);
            }
        }

        public void ReSeed(int seed)
        {

        }

        public void ReSeed()
        {

        }

        public int Next_i()
        {
            int num;

            lock (mLock)
            {
                // The read, the increment and the wrap happen together under the lock, so two
                // threads cannot read the same entry or see the cursor past the end.
                num = mInts[mIntIndex];
                mIntIndex++;
                mIntIndex = Utility.Wrap(mIntIndex, 0, mInts.Count - 1);
            }

            return num;
        }

        public int Next_i(int min, int max)
        {
            // Maps a table value into min to max by modulo: a value of 17 with min 1 and max 6
            // gives 17 % 6 + 1 = 6; a negative table value gives a negative remainder and so a
            // result below min.
            return (Next_i() % (max - min + 1)) + min;
        }

        public float Next_f()
        {
            float num;

            lock (mLock)
            {
                num = mFloats[mFloatIndex];
                mFloatIndex++;
                mFloatIndex = Utility.Wrap(mFloatIndex, 0, mFloats.Count - 1);
            }

            return num;
        }

        public float Next_f(float min, float max)
        {
            // Scales the table value linearly: 0.25 with min 10 and max 20 gives 12.5, and table
            // values in [0, 1) give results in [min, max).
            return (Next_f() * (max - min)) + min;
        }
    }
}
