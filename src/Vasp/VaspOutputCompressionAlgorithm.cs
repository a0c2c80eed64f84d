#region Using directives

using System;

#endregion

namespace Atomic.Vasp
{
    /// <summary>
    /// Options for compressing compressing VASP output.
    /// </summary>
    [Serializable()]
    public enum VaspOutputCompressionAlgorithm
    {
        /// <summary>
        /// Compress with gzip (extension <c>.gz</c>).
        /// </summary>
	    Gzip,

        /// <summary>
        /// Compress with bzip2 (extension <c>.bz2</c>).
        /// </summary>
	    Bzip2
    }   
}
