/*
 * Keeps a rolling window of the most recent float samples and reports the latest value and the
 * window's minimum, maximum and mean. PackNewValue feeds the window. The Get methods scan the
 * queue on each call, and every statistic returns 0 while the window is empty.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    public sealed class FloatSampler
    {
		Queue<float> mData;
        float mLastDatum;
		int mNumSamples;

        public FloatSampler(int numSamples)
        {
            mData = new Queue<float>();
			mNumSamples = numSamples;
        }

        /// <summary>
        /// Once the queue holds numSamples values, the oldest is dropped before the new one is
        /// added, so the count never grows past the window size.
        /// </summary>
        public void PackNewValue(float value)
        {
			if (mData.Count >= mNumSamples)
				mData.Dequeue();

            mData.Enqueue(value);
            mLastDatum = value;
        }

        /// <summary>
        /// Reads the separate last-value field, not the queue.
        /// </summary>
        public float GetCurrent()
        {
            return mLastDatum;
        }

        public float GetMin()
        {
            float min = float.MaxValue;
			if (mData.Count == 0)
				return 0;

            foreach (float datum in mData)
            {
				float value = (float)datum;

                if (value < min)
                    min = value;
            }

            return min;
        }

        public float GetMax()
        {
            float max = float.MinValue;
			if (mData.Count == 0)
				return 0;

            foreach (float datum in mData)
            {
				float value = (float)datum;

                if (value > max)
                    max = value;
            }

            return max;
        }
        public float GetAverage()
        {
			if (mData.Count == 0)
            {
                return 0;
            }

            float accumulate = 0;
            // Each value is scaled by 1/count as it is added, not summed and divided at the end.
            // For 2 and 4, invCount is 0.5, and the sum is 1 + 2 = 3.
            float invCount = 1.0f / mData.Count;
            foreach (float datum in mData)
            {
				float value = (float)datum;

                accumulate += value * invCount;
            }

            return accumulate;
        }


		internal void Clear()
		{
			mData.Clear();
		}

		internal void Resize(int newSize)
		{
		}
    }
}
