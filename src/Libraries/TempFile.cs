/*
 * Reserves a temp file through Path.GetTempFileName, which creates it empty under a unique name.
 * The file is deleted on Dispose or in the finalizer, and any IOException during deletion is
 * ignored.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Atomic.Libraries
{
    /// <summary>
    /// A temporary file that is deleted upon disposal.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TempFile : IDisposable
    {
        public TempFile()
        {
            File = new FileInfo(Path.GetTempFileName());
        }

        ~TempFile()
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
            try
            {
                // FileInfo.Delete does nothing when the file is already gone, so a second Dispose
                // has no effect.
                File.Delete();
            }
            catch (IOException)
            {
            }
        }

        #region Properties

        public FileInfo File
        {
            get;
            private set;
        }

        private String DebuggerDisplay
        {
            get
            {
                return File.FullName;
            }
        }
        
        #endregion Properties
    }
}
