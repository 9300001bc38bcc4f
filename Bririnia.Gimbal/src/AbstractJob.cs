using System;
using System.Threading;

namespace Bririnia.Gimbal {
    /// <summary>
    /// Lets exactly one caller claim a job until Reset is called.
    /// </summary>
    public sealed class AbstractJob {
        #region Class Members

        private Object mLock = new Object();
        private bool mJobIsAvailable = true;

        #endregion


        #region Properties

        public bool TryGetJob() {
            // Unlocked fast path. The check is repeated inside the lock, so only one caller ever
            // sees true.
            if (!mJobIsAvailable) return false;

            lock (mLock) {
                if (!mJobIsAvailable) return false;
                //Memory barrier ensures that all memory modifications finish before this writes.
                //this involves processor cache synching.
                Thread.MemoryBarrier();
                mJobIsAvailable = false;
            }
            return true;
        }

        /// <summary>
        /// No lock is taken here, so a claim running at the same moment may read either value.
        /// </summary>
        public void Reset() {
            mJobIsAvailable = true;
        }

        #endregion
    }
}
