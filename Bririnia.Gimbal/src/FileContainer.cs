/*
 * Two small utilities. The first is a list whose additions, front insertions and clears are staged
 * under a lock and applied to the visible contents only on Flush; Flush also rebuilds a stack that
 * TryGetChunk drains in fixed-size batches. The second is a counter that turns a stream of
 * per-event calls into an events-per-second figure, recomputed once per period. Callers of
 * SafeList must call Flush before staged changes or a fresh chunk stack take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Dynamic;

namespace Bririnia.Gimbal
{
    public sealed class SafeList<T> : List<T>
    {
        /// <summary>
        /// Items staged by SafeAdd; Flush appends them to the end of the list.
        /// </summary>
        private List<T> mPendingAdditions;
        private bool mPendingClear;
        /// <summary>
        /// Items staged by SafeInsert, kept newest-first because each is inserted at index 0; e.g.
        /// SafeInsert(a) then SafeInsert(b) leaves [b, a], and Flush puts b, a ahead of the
        /// existing items.
        /// </summary>
        private List<T> mPendingInsertions;
        private int mMaxCapacity = int.MaxValue;
        /// <summary>
        /// Snapshot consumed by TryGetChunk; it is built from the list in enumeration order, so Pop
        /// yields the last element first.
        /// </summary>
        private Stack<T> mWorkChunks;
        private object mLock;

        public SafeList()
            : base()
        {
            mLock = new object();
            mPendingAdditions = new List<T>();
            mPendingInsertions = new List<T>();
        }

        public void SafeAdd(T inItem)
        {
            lock (mLock)
            {
                // The cap is checked against committed items only, not against items already
                // staged.
                if (this.Count < mMaxCapacity)
                    mPendingAdditions.Add(inItem);
                else
                    throw new Exception("Yo dawg you're maxing this out.");
            }
        }

        public void SafeClear()
        {
            lock (mLock)
            {
                // Only a flag is set. The next Flush empties the list before it applies staged
                // additions, so items staged in the same cycle survive the clear.
                mPendingClear = true;
            }
        }

        public void SafeInsert(T inItem)
        {
            lock (mLock)
            {
                if (this.Count < mMaxCapacity)
                    mPendingInsertions.Insert(0, inItem);
                else
                    throw new Exception("Yo dawg you're maxing this out.");
            }
        }

        public int MaxCapacity
        {
            get { return mMaxCapacity; }
            set { mMaxCapacity = value; }
        }

        public bool TryGetChunk(int chunkSize, out List<T> chunk)
            
        {
            lock (mLock)
            {
                if (mWorkChunks == null)
                {
                    mWorkChunks = new Stack<T>(this);
                }

                if (mWorkChunks.Count > 0)
                {
                    chunk = new List<T>();
                    // A request larger than what remains drains the stack; e.g. with five items a,
                    // b, c, d, e and chunkSize 2, the calls return [e, d], [c, b], [a], then
                    // false. A chunkSize of zero or less returns true with an empty list while
                    // items remain.
                    if (chunkSize > mWorkChunks.Count)
                    {
                        while (mWorkChunks.Count > 0)
                        {
                            chunk.Add(mWorkChunks.Pop());
                        }
                    }
                    else
                    {
                        for (int i = 1; i <= chunkSize; i++)
                        {
                            chunk.Add(mWorkChunks.Pop());
                        }
                    }

                    return true;
                }
                else
                {
                    chunk = null;
                    return false;
                }
            }
        }

        public void Flush()
        {
            lock (mLock)
            {
                if (mPendingClear)
                {
                    Clear();
                    mPendingClear = false;
                }

                if (mPendingAdditions.Count > 0)
                {
                    AddRange(mPendingAdditions);
                    mPendingAdditions.Clear();
                }

                if (mPendingInsertions.Count > 0)
                {
                    InsertRange(0, mPendingInsertions);
                    mPendingInsertions.Clear();
                }
                // Every Flush resets the chunk stack, so chunks not yet taken are discarded and
                // the next TryGetChunk starts again from the full, updated list.
                mWorkChunks = new Stack<T>(this);
            }
        }
    }

    public sealed class RateCounter
    {
        private int mCount;
        private double mPeriod;
        private double mLastReading;

        private int mCachedOutput;

        public RateCounter(int periodInMS)
        {
            mPeriod = (float)periodInMS;
            mCount = 0;
            mLastReading = 0f;
            mCachedOutput = 0;
        }

        public void TriggerCount(Microsoft.Xna.Framework.GameTime gameTime)
        {
            mCount++;

            // The first reading is measured from time zero, since mLastReading starts at 0.
            if (gameTime.TotalGameTime.TotalMilliseconds > mLastReading + mPeriod)
            {
                double realPeriod = gameTime.TotalGameTime.TotalMilliseconds - mLastReading;
                // Divides by the actual elapsed time rather than the nominal period, then scales
                // to per second; e.g. 60 calls over 1016 ms give 60 / 1016 * 1000 = 59.05,
                // truncated to 59.
                mCachedOutput = (int)(((float)mCount / realPeriod) * 1000);
                mCount = 0;
                mLastReading = gameTime.TotalGameTime.TotalMilliseconds;
            }
        }

        /// <summary>
        /// Returns the value from the last completed period; it stays 0 until the first period has
        /// elapsed.
        /// </summary>
        public int GetReading()
        {
            return mCachedOutput;
        }
    }
}
