#region Using statements

#region Using directives

using Atomic.Libraries.Plotting.Functions;

#endregion

#endregion

namespace Atomic.Libraries.Plotting.SpacePlotting
{
    /// <summary>
    /// Interface that <c>3d</c> points have.
    /// </summary>
    public interface ISpacePoint
    {
        /// <summary>
        /// The <c>X</c> coordinate.
        /// </summary>
        double X { get; }

        /// <summary>
        /// The <c>Y</c> coordinate.
        /// </summary>
        double Y { get; }

        /// <summary>
        /// The <c>Z</c> coordinate.
        /// </summary>
        double Z { get; }
    }
}
