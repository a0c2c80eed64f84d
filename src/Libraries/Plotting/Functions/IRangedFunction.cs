#region Using directives

#endregion

namespace Atomic.Libraries.Plotting.Functions
{
    /// <summary>
    /// Interface that expose a R-&gt;R function with a defined domain.
    /// </summary>
    public interface IRangedFunction : IFunction
    {
        /// <summary>
        /// The minimum x-value of the function.
        /// </summary>
        double XMin { get; }

        /// <summary>
        /// The maximum x-value of the function.
        /// </summary>
        double XMax { get; }
    }
}
