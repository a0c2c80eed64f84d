#region Using directives

using Atomic.Libraries.Plotting.Functions;

#endregion

namespace Atomic.Thermodynamics.StateEquations
{
    /// <summary>
    /// Interface for state equations.
    /// </summary>
    public interface IStateEquation : IFunction
    {
        /// <summary>
        /// The <c>DFT</c> energy at equilibrium atomic volume.
        /// </summary>
        double E0 { get; }

        /// <summary>
        /// The equilibrium atomic volume.
        /// </summary>
        double V0 { get; }

        /// <summary>
        /// The bulk modulus at equilibrium atomic volume.
        /// </summary>
        double B0 { get; }
        
        /// <summary>
        /// The first derrivative of the bulk modulus with pressure at equilibrium atomic
        /// volume.
        /// </summary>
        double Bp0 { get; }

        /// <summary>
        /// The second derrivative of the bulk modulus with pressure at equilibrium atomic
        /// volume.
        /// </summary>
        double Bpp0 { get; }

        /// <summary>
        /// The fitting error of the data points used for fitting the parameters of this state
        /// equation.
        /// </summary>
        double FittingError { get; }
    }
}
