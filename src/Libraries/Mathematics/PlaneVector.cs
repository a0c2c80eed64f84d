/*
 * Immutable two-dimensional point implementing IPoint, whose debugger view shows both coordinates
 * formatted with the invariant culture.
 */
using System;
using Atomic.Libraries.Plotting.Functions;
using System.Diagnostics;
using System.Globalization;

namespace Atomic.Libraries.Mathematics
{
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay}")]
	public class PlaneVector : IPoint
	{
		public PlaneVector(double x, double y)
		{
			this.X = x;
			this.Y = y;
		}

		public double X { get; private set; }
		public double Y { get; private set; }

		/// <summary>
		/// The invariant culture keeps the decimal separator a dot whatever the current thread
		/// culture is.
		/// </summary>
		private string DebuggerDisplay
		{
			get
			{
				return string.Format(CultureInfo.InvariantCulture, "X = {0}, Y = {1}", this.X, this.Y);
			}
		}
	}
}
