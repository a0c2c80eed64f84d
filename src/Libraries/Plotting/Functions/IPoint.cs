#region Using directives

#endregion

namespace Atomic.Libraries.Plotting.Functions
{
    /// <summary>
    /// Interface that <c>2D</c> points have.
    /// </summary>
    public interface IPoint
    {
        /// <summary>
        /// The <c>X</c> coordinate of the point.
        /// </summary>
        double X { get; }    
    
        /// <summary>
        /// The <c>Y</c> coordinate of the point.
        /// </summary>
        double Y { get; }    
    }
}
