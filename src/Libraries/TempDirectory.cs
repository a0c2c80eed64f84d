/*
 * Creates a new, randomly named directory under the system temp path and deletes it with all its
 * contents on Dispose, or in the finalizer if Dispose is never called. Random names are drawn
 * until one matches neither an existing directory nor an existing file. An IOException during
 * deletion is swallowed, so a directory still in use can remain on disk.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Atomic.Libraries
{
    /// <summary>
    /// A temporary directory that is deleted upon disposal.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TempDirectory : IDisposable
    {
        public TempDirectory()
        {
            String directory;
            do
            {
                directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            } while (System.IO.Directory.Exists(directory) || File.Exists(directory));
            System.IO.Directory.CreateDirectory(directory);
            Directory = new DirectoryInfo(directory);
        }

        ~TempDirectory()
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
                // Deletes recursively. Only IOException is caught, so other errors, such as
                // UnauthorizedAccessException, still propagate, including from the finalizer.
                Directory.Delete(true);
            }
            catch (IOException)
            {
            }
        }

        #region Properties

        public DirectoryInfo Directory
        {
            get;
            private set;
        }

        private String DebuggerDisplay
        {
            get
            {
                return Directory.FullName;
            }
        }
        
        #endregion Properties
    }
}
