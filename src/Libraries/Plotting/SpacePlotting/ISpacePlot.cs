#region Using directives

using Atomic.Libraries.Plotting.Functions;
using System.Xml.Serialization;
using System.IO;

#endregion

namespace Atomic.Libraries.Plotting.SpacePlotting
{
    /// <summary>
    /// Describes the class of plots that can be plotted in <c>3D</c>.
    /// </summary>
    public interface ISpacePlot
    {
        /// <summary>
        /// Creates a <c>Tecplot</c> file containing the information in this plot.
        /// </summary>
        /// <param name="file">
        /// The file to plot to.
        /// </param>
        /// <param name="xAxis">
        /// The x-axis.
        /// </param>
        /// <param name="yAxis">
        /// The y-axis.
        /// </param>
        /// <returns> The string that was written to the file. </returns>
        string Generate(FileInfo file, Axis xAxis, Axis yAxis);

        /// <summary>
        /// Returns the plot properties.
        /// </summary>
        PlotProperties Properties { get; }
    }
}
