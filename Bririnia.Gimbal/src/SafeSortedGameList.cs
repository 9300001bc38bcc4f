/*
 * Holds a list of game objects whose additions and removals are queued under a lock by SafeAdd and
 * SafeRemove and applied in a batch by Flush, which can also drop items by predicate and sort them
 * by texture hash. After a flush, callers pull the contents out in chunks from the end toward the
 * front through TryGetChunk. SwapBuffers takes a separate copy exposed as StaticBuffer, and
 * SortStep offers an incremental alternative to the full sort.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Bririnia.Gimbal
{
    public sealed class SafeSortedGameList<T> : List<T> where T : IGameObject
    {
        object mLock = new object();

        private List<T> mStaticBuffer;
        private List<T> mPendingAdditions;
        private List<T> mPendingRemovals;

        /// <summary>
        /// mWantSort is fixed per instance; mNeedSort is set whenever a flush applies queued
        /// changes and stays set until a sort runs.
        /// </summary>
        private bool mWantSort;
        private bool mNeedSort;

        private SafeListComparer mComparer;
        private int mSortCursor;


        /// <summary>
        /// Index of the next item TryGetChunk hands out, counting down; -1 means no chunks until
        /// the next Flush.
        /// </summary>
        private int mWorkChunkCursor = -1;


        public SafeSortedGameList(bool wantTextureSort)
        {
            mWantSort = wantTextureSort;
            mPendingAdditions = new List<T>();
            mPendingRemovals = new List<T>();
            mStaticBuffer = new List<T>(this);
            mComparer = new SafeListComparer();
        }

        int mMaxCapacity = int.MaxValue;
        public void SafeAdd(T inItem)
        {
            lock (mLock)
            {
                // The cap is compared to the live list and to the queue separately; once either
                // has reached it, the item is dropped without any signal.
                if (this.Count < mMaxCapacity && mPendingAdditions.Count < mMaxCapacity) // Top it off
                {
                    mPendingAdditions.Add(inItem);
                }
            }
        }
        public void SafeRemove(T inItem)
        {
            lock (mLock)
            {
                mPendingRemovals.Add(inItem);
            }
        }

        public int MaxCapacity
        {
            get { return mMaxCapacity; }
            set { mMaxCapacity = value; }
        }

        /// <param name="chunkSize">How many items to attempt to return</param>
        /// <param name="chunk">The items that were returned</param>
        /// <returns>False when the chunking is over</returns>
        public bool TryGetChunk(int chunkSize, out List<T> chunk)
        {
            lock (mLock)
            {
                if (mWorkChunkCursor >= 0)
                {
                    // Chunks are cut from the cursor downward. With 25 items and chunk size 10 the
                    // cursor starts at 24: the first call returns indexes 15–24, the second 5–14,
                    // the third gets a start of -5, shrinks to 5 items and returns 0–4 leaving the
                    // cursor at -1, and the fourth returns false.
                    int startIndex = mWorkChunkCursor - chunkSize + 1;
                    int sizeClampedToEndOfList = chunkSize;
                    if (startIndex < 0)
                    {
                        sizeClampedToEndOfList += startIndex;
                        startIndex = 0;
                    }

                    mWorkChunkCursor -= sizeClampedToEndOfList;

                    // The clamp keeps GetRange inside the list if it has shrunk since Flush set
                    // the cursor.
                    chunk = this.GetRange(startIndex, Utility.Clamp(sizeClampedToEndOfList, 0, this.Count - startIndex));
                    return true;
                }
                else
                {
                    chunk = null;
                    return false;
                }
            }
        }

        public List<T> StaticBuffer { get { return mStaticBuffer; } }

        public void SwapBuffers()
        {
            mStaticBuffer = new List<T>(this);
        }

        public int PendingAddCount { get { return mPendingAdditions.Count; } }
        public int PendingRemoveCount { get { return mPendingRemovals.Count; } }

        public ReadOnlyCollection<T> PendingAdditions
        {
            get
            {
                return mPendingAdditions.AsReadOnly();
            }
        }

        /// <summary>
        /// Rewinds chunking to the end without applying any queued additions or removals.
        /// </summary>
        public void Flush()
        {
            lock (mLock)
            {
                // Start at the end because it's cheaper to remove from there
                mWorkChunkCursor = this.Count - 1;
            }
        }
        public void Flush(Predicate<T> deleteMatchCriteria)
        {
            lock (mLock)
            {
                if (mPendingAdditions.Count > 0)
                {
                    // Additions go in before removals, so an item not yet in the list that is
                    // queued both ways in one cycle ends up absent.
                    AddRange(mPendingAdditions);
                    mPendingAdditions.Clear();
                    mNeedSort = true;
                    mSortCursor = 0;
                }

                if (mPendingRemovals.Count > 0)
                {
                    foreach (T item in mPendingRemovals)
                    {
                        // List.Remove takes out only the first match, so each queued entry removes
                        // one occurrence.
                        Remove(item);
                    }
                    mPendingRemovals.Clear();
                    mNeedSort = true;
                    mSortCursor = 0;
                }

                RemoveAll(deleteMatchCriteria);

                // With texture sorting switched off globally, mNeedSort stays set, so the pending
                // sort runs on the first flush after the option comes back on unless SortStep
                // clears it first.
                if (GimbalGameManager.ClientOptions.TextureSortingOn)
                {
                    if (mWantSort && mNeedSort)
                    {
                        Sort(mComparer);
                        mNeedSort = false;
                    }
                }

                // Start at the end because it's cheaper to remove from there
                mWorkChunkCursor = this.Count - 1;
            } // END LOCK
        }

        /// <summary>
        /// Sorts a prefix that grows by ten items per call, with the caller's comparer rather than
        /// the texture comparer. With 25 items the cursor goes 0, 10, 20, 30: prefixes of 0, 10 and
        /// 20 items are sorted, then 30 passes the last index so the whole list is sorted and the
        /// cursor reset; landing exactly on the last index just stops.
        /// </summary>
        public void SortStep(IComparer<T> comparer)
        {
            if (mSortCursor == this.Count - 1)
            {
                mNeedSort = false;
                mSortCursor = 0;
            }
            else if (mSortCursor > this.Count - 1)
            {
                this.Sort(comparer);
                mNeedSort = false;
                mSortCursor = 0;
            }
            // Bubble sortish
            else
            {
                Sort(0, mSortCursor, comparer);
                mSortCursor += 10;
            }
        }

        class SafeListComparer : IComparer<T>
        {
            /// <summary>
            /// Orders by descending TextureHash: with a at 3 and b at 7 it returns 1, placing a
            /// after b. Equal hashes compare as 0, and List.Sort does not keep their original
            /// order.
            /// </summary>
            public int Compare(T a, T b)
            {
                if (a.TextureHash == b.TextureHash)
                {
                    return 0;
                }
                else
                {
                    if (b.TextureHash > a.TextureHash)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
        }
    }
}
