#region Using directives

using System;

#endregion

namespace Atomic.Vasp
{
    /// <summary>
    /// Describes what to do when a VASP output file is overwritten.
    /// </summary>
    [Serializable()]
    public enum VaspOutputOverwriteMode
    {
        /// <summary>
        /// This will lead to an error when output files are about to be overwritten.
        /// </summary>
	    None,

        /// <summary>
        /// Allow overwritten files.
        /// </summary>
	    Overwrite,

        /// <summary>
        /// Rename old output files before overwriting them.
        /// </summary>
	    Keep
    }
}
