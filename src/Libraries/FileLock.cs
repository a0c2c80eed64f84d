/*
 * Provides a lock shared across processes by keeping a lock file open with no sharing and locking
 * its first byte. TryAcquire makes one attempt, and Acquire repeats it with random 50–99 ms sleeps
 * until it succeeds. Release deletes the file, then unlocks and closes the stream. The open stream
 * is the only state: non-null means held. Calling TryAcquire while held, or Release while not
 * held, throws InvalidOperationException. Dispose releases a held lock, but the finalizer does
 * nothing because it passes false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Atomic.Libraries
{
    /// <summary>
    /// Representes a mutex shareable among multiple (possibly separate)
    /// processes but not amongst several threads of the same process. Use <see cref="Mutex"/> for that purpose.
    /// Uses a file containing an empty byte for locking.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class FileLock : IDisposable
    {
        /// <summary>
        /// Stream on the lock file while the lock is held, null otherwise.
        /// </summary>
        private FileStream stream;

        public FileLock(string lockFileName)
            : this(new FileInfo(lockFileName))
        {
        }

        public FileLock(FileInfo lockFile)
        {
            LockFile = lockFile;
        }

        ~FileLock()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && stream != null)
            {
                Release();
            }
        }

        public bool TryAcquire()
        {
            if (stream != null)
            {
                throw new InvalidOperationException();
            }
            try
            {
                // FileMode.Create creates or truncates the file, and FileShare.None makes this
                // open fail with IOException while another process has it open.
                stream = new FileStream(LockFile.FullName, FileMode.Create, FileAccess.Write, FileShare.None);
                stream.Lock(0, 1);
                if (!File.Exists(LockFile.FullName))
                {
                    // The last holder deleted the file after it was opened here.
                    throw new IOException();
                }
                return true;
            }
            catch (IOException)
            {
                // Any IOException, whether from the open, the lock or the existence check, leaves
                // the instance not holding the lock, so a later attempt starts fresh.
                if (stream != null)
                {
                    stream.Dispose();
                    stream = null;
                }
                return false;
            }
        }

        public void Acquire()
        {
            var random = new Random();
            while (true)
            {
                if (TryAcquire())
                {
                    break;
                }
                // random.Next(50, 100) yields 50 to 99 ms, so competing processes are less likely
                // to retry at the same moment.
                Thread.Sleep(random.Next(50, 100));
            }
        }

        public static FileLock Acquire(string lockFileName)
        {
            return Acquire(new FileInfo(lockFileName));
        }

        public static FileLock Acquire(FileInfo lockFile)
        {
            var result = new FileLock(lockFile);
            result.Acquire();
            return result;
        }

        public void Release()
        {
            if (stream == null)
            {
                throw new InvalidOperationException();
            }
            // The file is deleted while it is still open and locked here, before the unlock and
            // close.
            LockFile.Delete();
            stream.Unlock(0, 1);
            stream.Close();
            stream = null;
        }

        #region Properties

        public FileInfo LockFile
        {
            get;
            private set;
        }

        private String DebuggerDisplay
        {
            get
            {
                return LockFile.FullName;
            }
        }

        #endregion
    }
}
