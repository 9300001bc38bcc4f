/*
 * Wraps System.Random behind IRandom in two forms: one that is used directly, and one that takes a
 * private lock around every draw and reseed, so threads never use its generator at once. Both
 * forms reseed by replacing the generator, either with a fixed seed for a repeatable sequence or
 * with a default-seeded one.
 */
using System;

namespace Bririnia.Gimbal
{
    // Fully fast, but not threadsafe
    public sealed class SystemRandomUnsafe : IRandom
    {
        public SystemRandomUnsafe()
        {
            mRandom = new Random();
        }

        public void ReSeed(int seed)
        {
            mRandom = new Random(seed);
        }

        public void ReSeed()
        {
            mRandom = new Random();
        }

        int IRandom.Next_i()
        {
            return mRandom.Next();
        }

        int IRandom.Next_i(int min, int max)
        {
            // Gives an int from min to max, both included. With min 2 and max 5, Next() is taken
            // modulo 4 and 2 is added, so the result is 2 to 5.
            return mRandom.Next() % (max - min + 1) + min;
        }

        float IRandom.Next_f()
        {
            return (float)mRandom.NextDouble();
        }

        float IRandom.Next_f(float min, float max)
        {
            // Scales NextDouble's [0, 1) into the span from min toward max: min 4, max 6 and a
            // draw of 0.25 give 4.5.
            return (float)mRandom.NextDouble() * (max - min) + min;
        }

        private Random mRandom;
    }

    // Threadsafe, but pos not as fast
    public sealed class SystemRandomThreadsafe : IRandom
    {
        public SystemRandomThreadsafe()
        {
            mRandom = new Random();
        }

        public void ReSeed(int seed)
        {
            lock (mLock)
            {
                mRandom = new Random(seed);
            }
        }

        public void ReSeed()
        {
            lock (mLock)
            {
                mRandom = new Random();
            }
        }

        int IRandom.Next_i()
        {
            int toReturn;
            // The same lock guards ReSeed, so another thread cannot swap the generator in the
            // middle of a draw.
            lock (mLock)
            {
                toReturn = mRandom.Next();
            }
            return toReturn;
        }

        int IRandom.Next_i(int min, int max)
        {
            int toReturn;
            lock (mLock)
            {
                toReturn = mRandom.Next() % (max - min + 1) + min;
            }
            return toReturn;
        }

        float IRandom.Next_f()
        {
            float toReturn;
            lock (mLock)
            {
                toReturn = (float)mRandom.NextDouble();
            }
            return toReturn;
        }

        float IRandom.Next_f(float min, float max)
        {
            float toReturn;
            lock (mLock)
            {
                toReturn = (float)mRandom.NextDouble() * (max - min) + min;
            }
            return toReturn;
        }
        
        private Random mRandom;
        /// <summary>
        /// The lock taken by all six methods that touch mRandom.
        /// </summary>
        private Object mLock = new Object();
    }
}
