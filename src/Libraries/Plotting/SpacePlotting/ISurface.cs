#region Using statements

#region Using directives

using Atomic.Libraries.Plotting.Functions;

#endregion

#endregion

namespace Atomic.Libraries.Plotting.SpacePlotting
{
    /// <summary>
    /// Interface for surfaces in <c>3D</c> space.
    /// </summary>
    public interface ISurface
    {
        /// <summary>
        /// The value of the surface at a specified space point.
        /// </summary>
        /// <param name="x"> The x-value. </param>
        /// <param name="y"> The y-value. </param>
        double Value(double x, double y);
    }
}
