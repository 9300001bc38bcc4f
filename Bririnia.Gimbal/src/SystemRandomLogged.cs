/*
 * Wraps System.Random behind a lock and records every value it hands out, keeping ints and floats
 * in separate lists. DumpInts and DumpFloats print those lists as C# array initializers. Reseeding
 * replaces the generator but keeps the recorded values.
 */
using System;
using System.Collections.Generic;

namespace Bririnia.Gimbal
{
    public sealed class SystemRandomLogged : IRandom
    {
        #region Implementation

        Random mRandom;
        List<float> mFloats;
        List<int> mInts;

        object mLock = new object();

        #endregion

        #region Interface

        public SystemRandomLogged()
        {
            mRandom = new Random();
            mFloats = new List<float>();
            mInts = new List<int>();
        }

        public void DumpInts()
        {
            // No trailing newline is written, so the next console output continues on the same
            // line.
            Console.Write("int[] intDump = {");
            for (int i = 0; i < mInts.Count; ++i)
            {
                Console.Write(mInts[i].ToString());
                if (i < mInts.Count - 1)
                {
                    Console.Write(",");
                }
            }
            Console.Write("};");
        }

        public void DumpFloats()
        {
            Console.Write("float[] floatDump = {");
            for (int i = 0; i < mFloats.Count; ++i)
            {
                // The f suffix makes each entry a float literal in the printed source.
                Console.Write(mFloats[i].ToString() + "f");
                if (i < mFloats.Count - 1)
                {
                    Console.Write(",");
                }
            }
            Console.Write("};");
        }

        #endregion

        #region IRandom Members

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

        public int Next_i()
        {
            lock (mLock)
            {
                int result = mRandom.Next();
                mInts.Add(result);
                return result;
            }
        }

        public int Next_i(int min, int max)
        {
            lock (mLock)
            {
                int r = mRandom.Next();
                // Next returns a non-negative int, and the remainder maps it into min to max
                // inclusive. With min 1 and max 6, a draw of 20 gives 20 % 6 = 2, plus 1, so 3.
                r = (r % (max - min + 1)) + min;
                mInts.Add(r);
                return r;
            }
        }

        public float Next_f()
        {
            lock (mLock)
            {
                float r = (float)mRandom.NextDouble();
                mFloats.Add(r);
                return r;
            }
        }

        public float Next_f(float min, float max)
        {
            lock (mLock)
            {
                float r = (float)mRandom.NextDouble();
                // Scales the [0, 1) draw into the range: 0.25 with min 10 and max 20 gives 12.5.
                r = r * (max - min) + min;
                mFloats.Add(r);
                return r;
            }
        }

        #endregion
    }
}
