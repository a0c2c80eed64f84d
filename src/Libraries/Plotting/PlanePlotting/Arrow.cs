using System;
using Atomic.Libraries.Plotting.Functions;

namespace Atomic.Libraries.Plotting.PlanePlotting
{
	/// <summary>
	/// An arrow, drawn between one point to another.
	/// </summary>
	[Serializable]
	public class Arrow : IPlot
	{
		#region Constructors

		/// <summary>
		/// Creates an arrowed arrow between two points.
		/// </summary>
		public Arrow(IPoint point1, IPoint point2)
			: this(point1, point2, true)
		{
		}
		
		/// <summary>
		/// Creates an arrowed arrowed plot.
		/// </summary>
		public Arrow(IPoint point1, IPoint point2, bool head)
		{
			Point1 = point1;
			Point2 = point2;
			Head = head;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the first point of the arrow.
		/// </summary>
		public IPoint Point1 { get; private set; }
		
		/// <summary>
		/// Gets the second point of the arrow.
		/// </summary>
		public IPoint Point2 { get; private set; }
		
		/// <summary>
		/// Gets whether the arrow has an arrowhead.
		/// </summary>
		public bool Head { get; private set; }

		/// <summary>
		/// Gets the lower x-bound of the arrow.
		/// </summary>
		public double XMin { get { return Math.Min(Point1.X, Point2.X); } }

		/// <summary>
		/// Gets the upper x-bound of the arrow.
		/// </summary>
		public double XMax { get { return Math.Max(Point1.X, Point2.X); } }

		/// <summary>
		/// Gets the name associated with the arrow. This is always <c>null</c>.
		/// </summary>
		public string Name { get { return null; } }

		#endregion
	}
}
