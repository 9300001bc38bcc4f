/*
 * Keeps a sliding window of the latest Vector2 samples and returns their mean. Once the window is
 * full, each new sample pushes out the oldest one. Resize changes the window size, padding with
 * the current mean when it grows and dropping the oldest samples when it shrinks.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    public sealed class VectorAverager
    {
        private Queue<Vector2> mData;
        private int mNumSamples;


        public VectorAverager(int numSamples)
        {
            mData = new Queue<Vector2>();
            mNumSamples = numSamples;
        }

        public void PackNewValue(Vector2 value)
        {
            // With a full window of 3 holding a, b, c, adding d drops a and leaves b, c, d.
            if (mData.Count >= mNumSamples)
            {
                mData.Dequeue();
            }

            mData.Enqueue(value);
        }

        public Vector2 GetAverage()
        {
            Vector2 averager = Vector2.Zero;
            // Each sample is weighted by 1/Count, so (2,0) and (4,2) average to (3,1). With no
            // samples the loop never runs, and Vector2.Zero is returned.
            float ratio = 1.0f / mData.Count;

            foreach (Vector2 iterator in mData)
            {
                averager += iterator * ratio;
            }

            return averager;
        }

        internal void Clear()
        {
            mData.Clear();
        }


        internal void Resize(int newSize)
        {
            // The queue contents change and the sample limit becomes the new size.
            mNumSamples = newSize;
            int diff = newSize - mData.Count;

            // Growing pads the window with copies of the current mean, which leaves the average
            // unchanged. Shrinking dequeues the oldest samples first.
            if (diff > 0)
            {
                Vector2 avg = GetAverage();

                for (int i = 0; i < diff; ++i)
                {
                    mData.Enqueue(avg);
                }
            }
            else if (diff < 0)
            {
                Vector2 avg = GetAverage();

                for (int i = 0; i < -diff; ++i)
                {
                    mData.Dequeue();
                }
            }
        }
    }
}
