/*
 * Holds only an optional axis label, which is null with the parameterless constructor.
 */
using System;

namespace Atomic.Libraries.Plotting
{
	[Serializable]
	public class ValueAxis
	{
		public ValueAxis()
			: this(null)
		{
		}

		public ValueAxis(string label)
		{
			this.Label = label;
		}

		public string Label { get; private set; }
	}
}
