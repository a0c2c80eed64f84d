using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Atomic.Libraries.Plotting.SpacePlotting
{
	/// <summary>
	/// An arbitrary finite data plot, with discrete x-values associated with discrete y-values.
	/// </summary>
	[Serializable]
	public class SpaceDataPlot : ISpacePlot
	{
		#region Constructors

		/// <summary>
		/// Creates an arbitrary finite data plot with the given points.
		/// </summary>
		public SpaceDataPlot(params ISpacePoint[] points)
			: this((IEnumerable<ISpacePoint>)points)
		{
		}

		/// <summary>
		/// Creates an arbitrary finite data plot with the given points.
		/// </summary>
		public SpaceDataPlot(IEnumerable<ISpacePoint> points)
			: this(points, null)
		{
		}

		/// <summary>
		/// Creates an arbitrary finite data plot with the given points.
		/// </summary>
		public SpaceDataPlot(IEnumerable<ISpacePoint> points, PlotProperties properties)
		{
			Points = new ReadOnlyList<ISpacePoint>(points);
			Properties = properties;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Generates the plot, writing relevant parsed data to the given file.
		/// </summary>
		public string Generate(FileInfo file, Axis xAxis, Axis yAxis)
		{
			using (StreamWriter writer = new StreamWriter(file.FullName))
			{
				foreach (var point in Points)
					writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", point.X, point.Y, point.Z));
				writer.Close();
			}
			
			if (Properties != null)
				return string.Format("'{0}' using 1:2:3 {1}", file.Name, Properties.Generate());
			else
				return string.Format("'{0}' using 1:2:3", file.Name);
		}

		#endregion
		
		#region Public properties

		/// <summary>
		/// Gets the points in the plot.
		/// </summary>
		public ReadOnlyList<ISpacePoint> Points { get; private set; }

		/// <summary>
		/// Gets the plot properties for the plot. This may be <c>null</c> if the properties were not specified.
		/// </summary>
		public PlotProperties Properties { get; private set; }

		#endregion
	}
}
