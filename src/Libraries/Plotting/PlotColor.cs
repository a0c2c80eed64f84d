/*
 * Wraps a gnuplot colour string passed unchanged into "linecolor rgb", and the static constructor
 * creates three shared instances.
 */
using System;

namespace Atomic.Libraries.Plotting
{
	[Serializable]
	public class PlotColor
	{
		public PlotColor(string color)
		{
			this.Color = color;
		}

		public string Color { get; private set; }

		public static PlotColor Red { get; private set; }
		public static PlotColor Green { get; private set; }
		public static PlotColor Blue { get; private set; }

		static PlotColor()
		{
			Red = new PlotColor("red");
			Green = new PlotColor("green");
			Blue = new PlotColor("blue");
		}
	}
}
