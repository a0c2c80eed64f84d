/*
 * Turns an optional title and colour into the gnuplot style suffix placed after a data clause's
 * "using" columns.
 */
using System;
using System.Text;
using System.Linq;

namespace Atomic.Libraries.Plotting
{
	[Serializable]
	public class PlotProperties
	{
		public PlotProperties(string title, PlotColor color)
		{
			this.Title = title;
			this.Color = color;
		}

		/// <summary>
		/// Example: Red with title "Fit" gives "linecolor rgb 'red' title 'Fit'", and no colour
		/// with no title gives " notitle".
		/// </summary>
		public string Generate()
		{
			StringBuilder properties = new StringBuilder();

			if (this.Color != null)
			{
				properties.AppendFormat("linecolor rgb '{0}'", this.Color.Color);
			}

			if (this.Title != null)
			{
				properties.AppendFormat(" title '{0}'", this.Title);
			}
			else
			{
				properties.Append(" notitle");
			}

			return properties.ToString();
		}

		public string Title { get; private set; }
		public PlotColor Color { get; private set; }
	}
}
