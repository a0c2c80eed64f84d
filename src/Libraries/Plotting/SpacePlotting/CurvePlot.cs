using System;
using System.Globalization;
using System.IO;

namespace Atomic.Libraries.Plotting.SpacePlotting
{
	/// <summary>
	/// A curve plotted in 3-dimensional space.
	/// </summary>
	[Serializable]
	public class CurvePlot : ISpacePlot
	{
		#region Constructors

		/// <summary>
		/// Creates a curve plot.
		/// </summary>
		public CurvePlot(ICurve curve, double tMin, double tMax)
			: this(curve, tMin, tMax, null)
		{
		}

		/// <summary>
		/// Creates a finite curve plot.
		/// </summary>
		public CurvePlot(ICurve curve, double tMin, double tMax, PlotProperties properties)
		{
			Curve = curve;
			TMin = tMin;
			TMax = tMax;
			Properties = properties;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Generates the plot, writing relevant parsed data to the given file.
		/// </summary>
		public string Generate(FileInfo file, Axis xAxis, Axis yAxis)
		{
			const int InterpolationCount = 200;

			using (StreamWriter writer = new StreamWriter(file.FullName))
			{
				for (int i = 0; i < InterpolationCount; i++)
				{
					double t = TMin + (TMax - TMin) * i / (InterpolationCount - 1.0);
					ISpacePoint point = Curve.Value(t);
					writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", point.X, point.Y, point.Z));
				}
				writer.Close();
			}
			
			if (Properties != null)
				return string.Format("'{0}' using 1:2:3 with lines {1}", file.Name, Properties.Generate());
			else
				return string.Format("'{0}' using 1:2:3 with lines", file.Name);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the curve being plotted.
		/// </summary>
		public ICurve Curve { get; private set; }

		/// <summary>
		/// Gets the minimum parameter value.
		/// </summary>
		public double TMin { get; private set; }

		/// <summary>
		/// Gets the maximum parameter value.
		/// </summary>
		public double TMax { get; private set; }

		/// <summary>
		/// Gets the plot properties for the plot. This may be <c>null</c> if the properties were not specified.
		/// </summary>
		public PlotProperties Properties { get; private set; }

		#endregion
	}
}
