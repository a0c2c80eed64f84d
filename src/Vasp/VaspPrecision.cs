#region Using directives

using System;
#endregion

namespace Atomic.Vasp
{
    /// <summary>
    /// Describes the precision mode for <c>VASP</c> calculations.
    /// </summary>
    [Serializable()]
    public enum VaspPrecision
    {
        /// <summary>
        /// Low precision.
        /// </summary>
	    Low,

        /// <summary>
        /// Medium precision.
        /// </summary>
	    Medium,

        /// <summary>
        /// High precision.
        /// </summary>
	    High,
    
        /// <summary>
        /// Normal precision mode (VASPs version of medium precision).
        /// </summary>
	    Normal,

        /// <summary>
        /// Accurate precision mode (VASPs version of high precision).
        /// </summary>
	    Accurate,

        /// <summary>
        /// Single precision mode.
        /// </summary>
	    Single
    }   
}
