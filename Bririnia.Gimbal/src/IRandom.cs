/*
 * Supplies two IRandom generators: one that keeps a separate System.Random per managed thread, and
 * one that replays fixed tables of values generated once at construction. Both map Next_i(min,
 * max) to an inclusive integer range through a modulus and Next_f(min, max) to a linear scale of a
 * value in [0, 1). The per-thread generator grows its list of Random objects under a lock the
 * first time a thread with a new, larger id asks for a value, and can reseed all of them at once;
 * the table generator cannot be reseeded and repeats its sequence every TABLESIZE calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Each thread gets its own Random, indexed directly by ManagedThreadId, so threads do not
    /// share one generator's internal state.
    /// </summary>
    public sealed class SystemRandomSeparate : IRandom
    {
        List<Random> mRandoms;
        List<float> mFloats;
        List<int> mInts;
        private object mLock = new object();

        public SystemRandomSeparate()
        {
            mRandoms = new List<System.Random>();
            mFloats = new List<float>();
            mInts = new List<int>();
        }

        /// <summary>
        /// Ensures the list has an entry at index ManagedThreadId, adding new Random objects to
        /// fill every gap; e.g. with id 5 and Count 3, countNeeded is 5 - 2 = 3, leaving Count 6 so
        /// index 5 exists. The check is repeated inside the lock so two threads that both saw a
        /// short list do not both extend it.
        /// </summary>
        private Random GetThreadSpecificRandom()
        {
            int id = Thread.CurrentThread.ManagedThreadId;

            if (id > mRandoms.Count - 1)
            {
                lock (mLock)
                {
                    if (id > mRandoms.Count - 1)
                    {
                        Thread.MemoryBarrier();

                        int countNeeded = id - (mRandoms.Count - 1);

                        for (int i = 0; i < countNeeded; i++)
                        {
                            mRandoms.Add(new Random());
                        }
                    }
                }
            }

            return mRandoms[id];
        }

        /// <summary>
        /// Writes the contents of mInts to the console as a C# int array initializer,
        /// comma-separated, with no trailing comma.
        /// </summary>
        public void DumpInts()
        {
            Console.Write("int[] intDump = {");
            for (int i = 0; i < mInts.Count; i++)
            {
                Console.Write(mInts[i].ToString());
                if (i < mInts.Count - 1)
                {
                    Console.Write(",");
                }
            }
            Console.Write("};");
        }

        /// <summary>
        /// Writes mFloats the same way, with an f suffix on each value so the text parses as float
        /// literals.
        /// </summary>
        public void DumpFloats()
        {
            Console.Write("float[] floatDump = {");
            for (int i = 0; i < mFloats.Count; i++)
            {
                Console.Write(mFloats[i].ToString() + "f");
                if (i < mFloats.Count - 1)
                {
                    Console.Write(",");
                }
            }
            Console.Write("};");
        }

        /// <summary>
        /// The call first extends the list to cover the calling thread, then gives every slot a
        /// Random with the same seed, so every thread restarts the same sequence.
        /// </summary>
        public void ReSeed(int seed)
        {
            GetThreadSpecificRandom();
            for (int i = 0; i < mRandoms.Count; i++)
            {
                mRandoms[i] = new Random(seed);
            }
        }

        /// <summary>
        /// Replaces every slot with a new unseeded Random after making sure the calling thread has
        /// a slot.
        /// </summary>
        public void ReSeed()
        {
            GetThreadSpecificRandom();
            for (int i = 0; i < mRandoms.Count; i++)
            {
                mRandoms[i] = new Random();
            }
        }

        int IRandom.Next_i()
        {
            return GetThreadSpecificRandom().Next();
        }

        /// <summary>
        /// Both bounds are inclusive: Next() is non-negative, so the modulus yields 0 to max - min;
        /// e.g. min 2, max 5 gives a remainder 0 to 3 and a result 2 to 5.
        /// </summary>
        int IRandom.Next_i(int min, int max)
        {
            int n = (GetThreadSpecificRandom()).Next() % (max - min + 1) + min;
            return n;
        }

        float IRandom.Next_f()
        {
            return (float)GetThreadSpecificRandom().NextDouble();
        }

        /// <summary>
        /// Returns a value in [min, max), e.g. min 10, max 20 with NextDouble 0.25 gives 12.5.
        /// </summary>
        float IRandom.Next_f(float min, float max)
        {
            return ((float)GetThreadSpecificRandom().NextDouble()) * (max - min) + min;
        }
    }

    /// <summary>
    /// Draws from two precomputed tables of TABLESIZE ints and floats, each with its own cursor
    /// that wraps to the start.
    /// </summary>
    public sealed class ClarkRandomish : IRandom
    {
        public const int TABLESIZE = 10000;
        int[] mIntTable;
        float[] mFloatTable;
        int mIntPointer;
        int mFloatPointer;
        private object mLock = new object();

        public ClarkRandomish()
        {
            mIntTable = new int[TABLESIZE];
            mFloatTable = new float[TABLESIZE];
            
            // Fills both tables from a single unseeded Random, so each instance has its own fixed
            // sequence.
            Initialize();
        }

        /// <summary>
        /// Always throws; the tables are filled only once, in the constructor.
        /// </summary>
        public void ReSeed(int seed)
        {
            throw new Exception("Sorry, ClarkRandomish cannot be seeded");
        }

        public void ReSeed()
        {
            throw new Exception("Sorry, ClarkRandomish cannot be seeded");
        }

        private void Initialize()
        {
            System.Random random1 = new System.Random();

            for (int i = 0; i < TABLESIZE; i++)
            {
                mIntTable[i] = random1.Next();
                mFloatTable[i] = (float)random1.NextDouble();
            }

            mIntPointer = 0;
            mFloatPointer = 0;
        }

        /// <summary>
        /// The cursor is advanced before reading, so the first call returns index 1 and index 0 is
        /// only reached after wrapping; at 10000 the remainder is 0 and the cursor resets to 0.
        /// </summary>
        public int Next_i()
        {
            mIntPointer++;

            int temp = mIntPointer % TABLESIZE;

            if (mIntPointer >= TABLESIZE)
                mIntPointer = temp;

            return mIntTable[temp];
        }

        /// <summary>
        /// Same inclusive mapping as the per-thread generator, applied to the table value.
        /// </summary>
        public int Next_i(int min, int max)
        {
            int n = Next_i() % (max - min + 1) + min;
            return n;
        }

        /// <summary>
        /// Uses its own cursor, so int and float draws do not disturb each other's sequence.
        /// </summary>
        public float Next_f()
        {
            mFloatPointer++;
            int temp = mFloatPointer % TABLESIZE;

            if (mFloatPointer >= TABLESIZE)
                mFloatPointer = temp;

            return mFloatTable[temp];
        }

        public float Next_f(float min, float max)
        {
            return Next_f() * (max - min) + min;
        }
    }
}
