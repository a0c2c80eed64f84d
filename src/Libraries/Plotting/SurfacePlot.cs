/*
 * Samples a surface on a 50 by 50 grid spanning the x and y axis ranges, writes "x y z" lines to
 * the given file, and returns the splot clause that reads those columns.
 */
using System;
using System.IO;
using Atomic.Libraries.Plotting.Functions;
using System.Linq;
using Atomic.Libraries.Plotting.SpacePlotting;
using System.Globalization;

namespace Atomic.Libraries.Plotting
{
	[Serializable]
	public class SurfacePlot : ISpacePlot
	{
		public SurfacePlot(ISurface surface)
			: this(surface, null)
		{
		}

		public SurfacePlot(ISurface surface, PlotProperties properties)
		{
			this.Surface = surface;
			this.Properties = properties;
		}

		public string Generate(FileInfo file, Axis xAxis, Axis yAxis)
		{
			int size = 50;

			using (StreamWriter writer = new StreamWriter(file.FullName))
			{
				for (int i = 0; i < size; i++)
				{
					// Both ends are included: for an axis from 0 to 1, i = 0 gives 0, i = 1 gives
					// about 0.0204 and i = 49 gives 1.
					double x = xAxis.Min + (xAxis.Max - xAxis.Min) * i / (size - 1);

					for (int j = 0; j < size; j++)
					{
						double y = yAxis.Min + (yAxis.Max - yAxis.Min) * j / (size - 1);
						double value = this.Surface.Value(x, y);
						
						writer.WriteLine(string.Format(CultureInfo.InvariantCulture,
							"{0} {1} {2}",
							x, y, value));
					}
					// A blank line after each x row separates the grid rows for gnuplot.
					writer.WriteLine();
				}
				
				writer.Close();
			}

			if (this.Properties != null)
			{
				// Only the bare file name is returned, so gnuplot must run in the file's
				// directory.
				return string.Format("'{0}' using 1:2:3 {1}", file.Name, this.Properties.Generate());
			}
			else
			{
				return string.Format("'{0}' using 1:2:3", file.Name);
			}
		}

		public ISurface Surface { get; private set; }
		public PlotProperties Properties { get; private set; }
	}
}
