using System;
using Atomic.Libraries.Plotting.Functions;
using System.Collections.Generic;
using Atomic.Libraries;

namespace Atomic.Libraries.Plotting.PlanePlotting
{
	/// <summary>
	/// An arbitrary domain-discrete data plot, with discrete x-values associated with discrete y-values.
	/// </summary>
	[Serializable]
	public class DataPlot : IPlot
	{
		#region Constructors
		
		/// <summary>
		/// Creates an arbitrary finite data plot with the given points.
		/// </summary>
		public DataPlot(params IPoint[] points)
			: this((IEnumerable<IPoint>)points)
		{
		}
		
		/// <summary>
		/// Creates an arbitrary finite data plot with the given points.
		/// </summary>
		public DataPlot(IEnumerable<IPoint> points)
			: this(points, null)
		{
		}
		
		/// <summary>
		/// Creates an arbitrary finite data plot with the given points.
		/// </summary>
		public DataPlot(IEnumerable<IPoint> points, string name)
		{
			Points = new ReadOnlyList<IPoint>(points);
			Name = name;

			if (Points.Count > 0)
			{
				XMin = double.PositiveInfinity;
				XMax = double.NegativeInfinity;
				YMin = double.PositiveInfinity;
				YMax = double.NegativeInfinity;
				foreach (var point in Points)
				{
					XMin = Math.Min(XMin, point.X);
					XMax = Math.Max(XMax, point.X);
					YMin = Math.Min(YMin, point.Y);
					YMax = Math.Max(YMax, point.Y);
				}
			}
		}

		#endregion
		
		#region Public properties

		/// <summary>
		/// Gets the points in the plot.
		/// </summary>
		public ReadOnlyList<IPoint> Points { get; private set; }

		/// <summary>
		/// Gets the minimum x-value of points in the plot.
		/// </summary>
		public double XMin { get; private set; }

		/// <summary>
		/// Gets the maximum x-value of points in the plot.
		/// </summary>
		public double XMax { get; private set; }

		/// <summary>
		/// Gets the minimum y-value of points in the plot.
		/// </summary>
		public double YMin { get; private set; }

		/// <summary>
		/// Gets the maximum y-value of points in the plot.
		/// </summary>
		public double YMax { get; private set; }

		/// <summary>
		/// Gets the name associated with the function.  This may be <c>null</c> if no name was given.
		/// </summary>
		public string Name { get; private set; }
		
		#endregion
	}
}
