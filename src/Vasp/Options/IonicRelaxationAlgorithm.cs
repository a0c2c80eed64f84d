#region Using directives

using System;


#endregion

namespace Atomic.Vasp.Options
{
    #region Enums

    /// <summary>
    /// Specifies the algorithm for ionic minimization used in <c>VASP</c>.
    /// </summary>
    [Serializable()]
    public enum IonicRelaxationAlgorithm
    {
        /// <summary>
        /// Use the quasi-Newton algorithm.
        /// </summary>
	    QuasiNewton,

        /// <summary>
        /// Use the conjugate gradient algorithm.
        /// </summary>
	    ConjugateGradient
    }
    #endregion
}
