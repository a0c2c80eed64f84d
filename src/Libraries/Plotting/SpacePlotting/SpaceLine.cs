using System;

namespace Atomic.Libraries.Plotting.SpacePlotting
{
	/// <summary>
	/// A line, drawn between one point to another.
	/// </summary>
	[Serializable]
	public class SpaceLine : SpaceArrow
	{
		#region Constructors

		/// <summary>
		/// Creates an arrowless plot between two points.
		/// </summary>
		public SpaceLine(ISpacePoint point1, ISpacePoint point2)
			: base(point1, point2, false)
		{
		}

		#endregion
	}
}
