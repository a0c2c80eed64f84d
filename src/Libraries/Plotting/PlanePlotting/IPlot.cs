#region Using directives

#endregion

namespace Atomic.Libraries.Plotting.PlanePlotting
{
    /// <summary>
    /// Interface to be implemented by flat plots.
    /// </summary>
    public interface IPlot
    {
        /// <summary>
        /// The lower x-value of the plot.
        /// </summary>
        double XMin { get; }

        /// <summary>
        /// The upper x-value of the plot.
        /// </summary>
        double XMax { get; }

        /// <summary>
        /// The name of the plot.
        /// </summary>
        string Name { get; }
    }
}
