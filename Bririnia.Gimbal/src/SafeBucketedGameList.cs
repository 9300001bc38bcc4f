/*
 * Holds game objects in lists keyed by each object's TextureHash, so enumeration visits objects
 * with the same hash together. SafeAdd and SafeRemove queue changes under a lock. The queued
 * changes reach the buckets only when Flush with a predicate runs, which also drops matching items
 * and refills a stack of work items. Callers then take batches from that stack with TryGetChunk,
 * while StaticBuffer holds a separate list snapshot that SwapBuffers replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// this structure is a monster. ew.
    /// </summary>
    public sealed class SafeBucketedGameList<T> : IEnumerable<T> where T : IGameObject
    {
        #region EnumeratorClass

        /// <summary>
        /// Walks the buckets in dictionary order and the items of each bucket in list order,
        /// skipping empty buckets. It reads the live lists, so changing a bucket during a walk
        /// makes its List enumerator throw on the next step.
        /// </summary>
        class SafeBucketEnumerator<R> : IEnumerator<R> where R : IGameObject
        {
            Dictionary<int, List<R>> mData;
            IEnumerator mMainEnumerator;
            IEnumerator mBucketEnumerator;

            public SafeBucketEnumerator(SafeBucketedGameList<R> collection)
            {
                mData = collection.Buckets;
                Reset();
            }

            #region IEnumerator<IGameObject> Members

            public void Reset()
            {
                mMainEnumerator = mData.GetEnumerator();
                mBucketEnumerator = null;
            }

            public bool MoveNext()
            {
                // The first call opens the first bucket; an empty dictionary ends the walk at
                // once.
                if (mBucketEnumerator == null)
                {
                    bool success = mMainEnumerator.MoveNext();
                    if (success)
                    {
                        mBucketEnumerator = ((KeyValuePair<int, List<R>>)mMainEnumerator.Current).Value.GetEnumerator();
                    }
                    else
                    {
                        return false;
                    }
                }

                bool nextInBucket = mBucketEnumerator.MoveNext();
                if (nextInBucket)
                {
                    return true;
                }
                else
                {
                    bool success = true;
                    nextInBucket = false;
                    // Moves through the following buckets until one yields an item, so empty
                    // buckets left by RemoveAll or Remove are passed over. Once the dictionary
                    // runs out, every later call also returns false.
                    while (success && !nextInBucket)
                    {
                        success = mMainEnumerator.MoveNext();

                        if (!success)
                        {
                            // end of list
                            return false;
                        }
                        else
                        {
                            mBucketEnumerator = ((KeyValuePair<int, List<R>>)mMainEnumerator.Current).Value.GetEnumerator();
                            nextInBucket = mBucketEnumerator.MoveNext();
                            if (nextInBucket)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }

            #endregion

            #region IEnumerator Members

            public object Current
            {
                get
                {
                    // Null before the first MoveNext and after Reset.
                    return mBucketEnumerator != null ? mBucketEnumerator.Current : null;
                }
            }

            R IEnumerator<R>.Current
            {
                get { return (R)Current; }
            }
            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                // DO NOTHING
            }

            #endregion
        }

        #endregion

        #region Members
        

        Dictionary<int, List<T>> mData;
        List<T> mStaticBuffer;

        List<T> mPendingAdditions;
        List<T> mPendingRemovals;
        object mLock = new object();

        Stack<T> mWorkChunks;

        private int mMaxCapacity = int.MaxValue;

        #endregion

        #region Interface

        public SafeBucketedGameList(bool whatever)
        {
            mData = new Dictionary<int, List<T>>();

            mPendingAdditions = new List<T>();
            mPendingRemovals = new List<T>();

            // The buckets are still empty here, so the snapshot starts empty until SwapBuffers
            // runs.
            mStaticBuffer = new List<T>(this);
        }

        public Dictionary<int, List<T>> Buckets
        {
            get { return mData; }
        }

        /// <summary>
        /// Summed over every bucket on each read, so the cost grows with the bucket count.
        /// </summary>
        public int Count
        {
            get
            {
                int rCount = 0;
                foreach (var kvp in mData)
                {
                    rCount += kvp.Value.Count;
                }
                return rCount;
            }
        }

        #region IMPORTANT

        public void SafeAdd(T inItem)
        {
            lock (mLock)
            {
                // The committed and queued counts are each checked on their own against
                // MaxCapacity. An item that fails either check is dropped without notice.
                if (Count < mMaxCapacity &&
                    mPendingAdditions.Count < mMaxCapacity)
                {
                    mPendingAdditions.Add(inItem);
                }
            }
        }

        public void SafeRemove(T inItem)
        {
            lock (mLock)
            {
                // Duplicates are kept, and each queued entry later removes one occurrence.
                mPendingRemovals.Add(inItem);
            }
        }

        public int MaxCapacity
        {
            get
            {
                return mMaxCapacity;
            }
            set
            {
                mMaxCapacity = value;
            }
        }

        public bool TryGetChunk(int chunkSize, out List<T> chunk)
        {
            lock (mLock)
            {
                if (mWorkChunks == null)
                {
                    // Built lazily from the committed contents on the first call. After that, only
                    // the Flush overloads refill it, so once it is drained this returns false
                    // until the next Flush.
                    mWorkChunks = new Stack<T>(this);
                }

                if (mWorkChunks.Count > 0)
                {
                    chunk = new List<T>();
                    // With 5 items and a chunk size of 2, calls return chunks of 2, 2 and 1, then
                    // false. A chunk size of 0 or less returns true with an empty chunk while
                    // items remain. Items come out in reverse enumeration order, because the stack
                    // was filled in that order.
                    if (chunkSize > mWorkChunks.Count)
                    {
                        while (mWorkChunks.Count > 0)
                        {
                            chunk.Add(mWorkChunks.Pop());
                        }
                    }
                    else
                    {
                        for (int i = 1; i <= chunkSize; ++i)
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

        public List<T> StaticBuffer
        {
            get { return mStaticBuffer; }
        }

        public void SwapBuffers()
        {
            // Builds a new list from the committed contents without taking the lock. A list
            // already handed out by StaticBuffer keeps its old contents.
            mStaticBuffer = new List<T>(this);
        }
        #endregion

        #region Statistics

        public int PendingAddCount
        {
            get { return mPendingAdditions.Count; }
        }

        public int PendingRemoveCount
        {
            get { return mPendingRemovals.Count; }
        }

        public ReadOnlyCollection<T> PendingAdditions
        {
            // A read-only view over the live pending list, not a copy, so it shows additions
            // queued later.
            get { return mPendingAdditions.AsReadOnly(); }
        }

        #endregion

        public void Flush()
        {
            lock (mLock)
            {
                // Only rebuilds the work stack; queued additions and removals stay pending.
                mWorkChunks = new Stack<T>(this);
            }
        }

        /// <summary>
        /// do not call this function inside an in-order iteration!
        /// </summary>
        public void AddRange(IEnumerable<T> collection)
        {
            foreach (T item in collection)
            {
                // Items with equal TextureHash share one list. The hash must not change while an
                // item is held, or Remove and Contains look in the wrong bucket.
                if (!mData.ContainsKey(item.TextureHash))
                {
                    mData[item.TextureHash] = new List<T>();
                }

                mData[item.TextureHash].Add(item);
            }
        }

        public int RemoveAll(System.Predicate<T> match)
        {
            int rRemoved = 0;

            foreach (var bucket in mData)
            {
                // Emptied buckets stay in the dictionary, and the enumerator skips them.
                rRemoved += bucket.Value.RemoveAll(match);
            }

            return rRemoved;
        }

        public bool Remove(T item)
        {
            List<T> bucket;
            // Returns true whenever a bucket exists for the item's hash, whether or not the item
            // was found in it.
            if (mData.TryGetValue(item.TextureHash, out bucket))
            {
                bucket.Remove(item);
                return true;
            }
            return false;
        }

        public void Flush(System.Predicate<T> deleteMatchCriteria)
        {
            // Queued additions are committed first, so an item both added and removed since the
            // last flush ends up removed. The predicate then drops matches from every bucket, and
            // the work stack is rebuilt last so it holds only what survived.
            lock (mLock)
            {
                if (mPendingAdditions.Count > 0)
                {
                    AddRange(mPendingAdditions);
                    mPendingAdditions.Clear();
                }

                if (mPendingRemovals.Count > 0)
                {
                    foreach (T item in mPendingRemovals)
                    {
                        Remove(item);
                    }
                    mPendingRemovals.Clear();
                }

                RemoveAll(deleteMatchCriteria);

                // allows us to redistribute this list to threads, if necessary
                mWorkChunks = new Stack<T>(this);
            }
        }

        #endregion

        #region ICollection<IGameObject> Members

        public void Add(T item)
        {
            // Goes through the queue, so the item is not visible until Flush with a predicate
            // commits it.
            SafeAdd(item);
        }

        public void Clear()
        {
            foreach (var bucket in mData)
            {
                bucket.Value.Clear();
            }
            mData.Clear();
        }

        public bool Contains(T item)
        {
            return mData.ContainsKey(item.TextureHash) &&
                mData[item.TextureHash].Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Items of the list are copied into the array starting at arrayIndex.
            foreach (T item in this)
            {
                // There is no bounds check, so an array shorter than arrayIndex plus Count throws
                // IndexOutOfRangeException part way through.
                array[arrayIndex++] = item;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable<IGameObject> Members

        public IEnumerator<T> GetEnumerator()
        {
            return new SafeBucketEnumerator<T>(this);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new SafeBucketEnumerator<T>(this);
        }

        #endregion

    }
}
