using System;
using System.IO;

namespace Atomic.Libraries.Plotting.SpacePlotting
{
	/// <summary>
	/// An arrow, drawn between one point to another.
	/// </summary>
	[Serializable]
	public class SpaceArrow : ISpacePlot
	{
		#region Constructors

		/// <summary>
		/// Creates an arrowed arrow between two points.
		/// </summary>
		public SpaceArrow(ISpacePoint point1, ISpacePoint point2)
			: this(point1, point2, true)
		{
		}
		
		/// <summary>
		/// Creates an arrowed arrowed plot.
		/// </summary>
		public SpaceArrow(ISpacePoint point1, ISpacePoint point2, bool head)
		{
			Point1 = point1;
			Point2 = point2;
			Head = head;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Generates the plot, writing relevant pared data to the given file.
		/// </summary>
		public string Generate(FileInfo file, Axis xAxis, Axis yAxis)
		{
			return "";
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the plot properties for the arrow. This is always <c>null</c>.
		/// </summary>
		public PlotProperties Properties
		{
			get { return null; }
		}

		/// <summary>
		/// Gets the first point of the arrow.
		/// </summary>
		public ISpacePoint Point1 { get; private set; }
		
		/// <summary>
		/// Gets the second point of the arrow.
		/// </summary>
		public ISpacePoint Point2 { get; private set; }
		
		/// <summary>
		/// Gets whether the arrow has an arrowhead.
		/// </summary>
		public bool Head { get; private set; }

		#endregion
	}
}
