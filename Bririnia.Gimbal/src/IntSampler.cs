/*
 * Keeps a sliding window of the last numSamples integers and reports their minimum, maximum and
 * truncated average, plus the most recently packed value.
 */
using System.Collections.Generic;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// used for disconnect logic to determine status of client's loss
    /// </summary>
    public sealed class IntSampler
    {
        private Queue<int> mData;
        int mLastDatum;
        int mNumSamples;

        public IntSampler(int numSamples)
        {
            mData = new Queue<int>();
            mNumSamples = numSamples;
        }

        public void PackNewValue(int value)
        {
            // Once the window is full, the oldest value goes out before the new one goes in; with
            // 3 samples, packing 1, 2, 3, 4 leaves 2, 3, 4.
            if (mData.Count >= mNumSamples)
            {
                mData.Dequeue();
            }
            mData.Enqueue(value);
            mLastDatum = value;
        }

        public int GetCurrent()
        {
            return mLastDatum;
        }

        public int GetMin()
        {
            int ret = int.MaxValue;
            // An empty window gives 0 rather than the int.MaxValue seed.
            if (mData.Count == 0)
                return 0;
            foreach (int data in mData)
            {
                if (data < ret)
                    ret = data;
            }

            return ret;
        }

        public int GetMax()
        {
            int ret = int.MinValue;
            if (mData.Count == 0)
                return 0;
            foreach (int data in mData)
            {
                if (data > ret)
                    ret = data;
            }

            return ret;
        }

        public int GetAverage()
        {
            if (mData.Count == 0)
                return 0;

            int total = 0;
            foreach (int data in mData)
            {
                total += data;
            }
            // Integer division truncates toward zero: samples 1 and 2 give 1, and -1 and -2 give
            // -1.
            int ret = total / mData.Count;

            return ret;
        }

        internal void Clear()
        {
            // Empties the window only; GetCurrent still returns the last packed value.
            mData.Clear();
        }

        internal void Resize(int newSize)
        {
        }
    }
}
