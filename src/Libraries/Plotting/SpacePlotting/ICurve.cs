#region Using statements

#region Using directives

using Atomic.Libraries.Plotting.Functions;

#endregion

#endregion

namespace Atomic.Libraries.Plotting.SpacePlotting
{
    /// <summary>
    /// Interface for curves in <c>3D</c> space.
    /// </summary>
    public interface ICurve
    {
        /// <summary>
        /// The value of the curve at a specified parameter value.
        /// </summary>
        /// <param name="t"> The parameter. </param>
        ISpacePoint Value(double t);
    }
}
