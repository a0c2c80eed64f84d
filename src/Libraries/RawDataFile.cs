/*
 * Holds a text string in memory, either given directly or read whole from a file, and writes it
 * back out whole, replacing any existing file content.
 */
using System;
using System.IO;

namespace Atomic.Libraries
{
    /// <summary>
    /// File containing raw text.
    /// </summary>
    [Serializable]
    public class RawDataFile
    {
        public RawDataFile(string data)
        {
            Data = data;
        }

        /// <summary>
        /// Reads the whole file at once with the default encoding detection of File.ReadAllText.
        /// </summary>
        public RawDataFile(FileInfo file)
            : this(File.ReadAllText(file.FullName))
        {
        }

        public virtual void Write(FileInfo file)
        {
            File.WriteAllText(file.FullName, Data);
        }

        #region Properties

        /// <summary>
        /// Raw data.
        /// </summary>
        public string Data
        {
            get;
            private set;
        }

        #endregion
    }
}
