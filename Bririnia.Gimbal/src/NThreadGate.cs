using System.Threading;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A reusable gate for a fixed number of threads: each thread takes an ID from AddThread
    /// (0, 1, 2...), and WaitForOtherThreads returns only once every thread has reached it.
    /// </summary>
    public sealed class NThreadGate
    {
        private readonly Barrier mBarrier;
        private int mThreadCount;

        public NThreadGate(int numThreads)
        {
            mBarrier = new Barrier(numThreads);
        }

        public int AddThread()
        {
            return Interlocked.Increment(ref mThreadCount) - 1;
        }

        public void WaitForOtherThreads(int threadID)
        {
            mBarrier.SignalAndWait();
        }
    }
}
