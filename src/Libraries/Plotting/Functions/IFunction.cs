#region Using directives

#endregion

namespace Atomic.Libraries.Plotting.Functions
{
    /// <summary>
    /// Interface that expose a R-&gt;R function.
    /// </summary>
    public interface IFunction
    {
        /// <summary>
        /// The value of the function at <paramref name="x"/>.
        /// </summary>
        double Value(double x);
    }
}
