namespace Bririnia.Gimbal
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;

    /// <summary>
    /// The master game console.
    /// </summary>
    public sealed class GameConsole
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="maxBufferSize">
        /// The maximum size the history should be allowed to grow. Persistent over console clears.
        /// </param>
        public GameConsole(int maxBufferSize)
        {
            MaxBufferSize = maxBufferSize;

            // New entries are queued by SafeInsert and only become visible in the list after Flush
            // in Update.
            mBuffer = new SafeList<string>();
            // One log file per console instance, named after the machine and the local creation
            // time down to the second.
            mFileName = System.Environment.MachineName + "_y" + System.DateTime.Now.Year + "_m" + System.DateTime.Now.Month + "_d" + System.DateTime.Now.Day + "_h" + System.DateTime.Now.Hour + "_m" + System.DateTime.Now.Minute + "_s" + System.DateTime.Now.Second + ".txt";

        }

        public int MaxBufferSize { get; set; }

        public ReadOnlyCollection<string> Buffer
        {
            get
            {
                ReadOnlyCollection<string> backD;
                lock (mInstanceLock)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while other
                    // threads push entries.
                    backD = new ReadOnlyCollection<string>(new List<string>(mBuffer));
                }
                return backD;
            }
        }

        public void Update()
        {
            lock (mInstanceLock)
            {
                mBuffer.Flush();

                // Detect when the buffer overflows the history, (current size > capacity)
                if (mBuffer.Count > MaxBufferSize)
                {
                    // Compute how many entries are past the capacity.
                    int delta = mBuffer.Count - MaxBufferSize;

                    // Remove the entries past the capacity.
                    mBuffer.RemoveRange(MaxBufferSize, delta);
                    mSaveCursor = System.Math.Max(0, mSaveCursor - delta);
                }
            }
        }

        /// <summary>
        /// Pushes the given string to the game console and then writes that
        /// same string to the standard output. This function uses a mutual exclusion lock
        /// so there is no chance that the queue could be corrupted.
        /// </summary>
        /// <param name="text">
        /// The text to push and the text to write to the standard output.
        /// </param>
        public void Push(string text)
        {
            lock (mInstanceLock)
            {
                // Null and empty text are not stored, but they are still written to standard
                // output.
                if (!string.IsNullOrEmpty(text))
                {
                    mBuffer.SafeInsert(GetTimeStamp() + " " + text);
                }
            }

            System.Console.WriteLine(text);
        }

        private string GetTimeStamp()
        {
            var now = System.DateTime.Now;
            return "[" + now.ToLongTimeString() + "]"; 
        } 
            

        /// <summary>
        /// Empties the buffer.
        /// </summary>
        public void Clear()
        {
            lock (mInstanceLock)
            {
                mBuffer.Clear();
                mSaveCursor = 0;
            }
        }

        /// <summary>
        /// Appends the entries of the buffer that haven't been saved yet to the log file.
        /// </summary>
        public void Save()
        {
            // Flushing first puts pending pushes into the buffer before writing.
            this.Update();

            lock (mInstanceLock)
            {
                if (mBuffer.Count > 0)
                {
                    Utility.DirExistsElseCreate("Logs");
                    // Create us a new text writer.
                    TextWriter tw = new StreamWriter("Logs/" + mFileName, true);

                    // Write only the stuff that hasn't been saved.
                    for(int i = (mBuffer.Count - 1) - mSaveCursor; i >= 0; --i)
                    {
                        tw.WriteLine(mBuffer[i]);
                        mSaveCursor++;
                    }

                    tw.Close();
                }
            }
        }

        private object mInstanceLock = new object();
        private SafeList<string> mBuffer;
        private int mSaveCursor;
        private string mFileName;
    }
}
