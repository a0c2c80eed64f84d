/*
 * Holds an immutable plotting range with an optional label, and construction requires min to be
 * strictly below max.
 */
using System;

namespace Atomic.Libraries.Plotting
{
	[Serializable]
	public class Axis
	{
		public Axis(double min, double max)
			: this(min, max, null)
		{
		}

		public Axis(double min, double max, string label)
		{
			// Equal bounds are rejected too, so every axis spans a nonzero width.
			if (min >= max)
			{
				throw new ArgumentException();
			}

			this.Min = min;
			this.Max = max;
			this.Label = label;
		}

		public double Min { get; private set; }
		public double Max { get; private set; }
		public string Label { get; private set; }
	}
}
