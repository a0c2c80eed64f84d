using System;
using Atomic.Libraries.Plotting.Functions;

namespace Atomic.Libraries.Plotting.PlanePlotting
{
	/// <summary>
	/// A line, drawn between one point to another.
	/// </summary>
	[Serializable]
	public class Line : Arrow
	{
		#region Constructors

		/// <summary>
		/// Creates an arrowless plot between two points.
		/// </summary>
		public Line(IPoint point1, IPoint point2)
			: base(point1, point2, false)
		{
		}

		#endregion
	}
}
