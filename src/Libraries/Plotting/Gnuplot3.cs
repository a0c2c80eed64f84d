/*
 * Renders 3D plots by writing a gnuplot script into a temporary directory and running gnuplot on
 * it. Arrows become "set arrow" commands at once. Every other plot writes its own numbered data
 * file through Generate and returns a clause, and these clauses are joined into one splot command
 * after the equal scaling, ranges and any labels. Gnuplot starts in that directory so the relative
 * data file names resolve, and the call blocks until gnuplot exits.
 */
using System;
using System.IO;
using System.Diagnostics;
using Atomic.Libraries.Plotting.SpacePlotting;
using System.Collections.Generic;
using System.Globalization;

namespace Atomic.Libraries.Plotting
{
	public static class Gnuplot3
	{
		/// <summary>
		/// The cast selects the IEnumerable overload; without it the array argument would bind to
		/// this overload again.
		/// </summary>
		public static void Plot(Axis xAxis, Axis yAxis, Axis zAxis, params ISpacePlot[] plots)
		{
			Plot(xAxis, yAxis, zAxis, (IEnumerable<ISpacePlot>)plots);
		}

		public static void Plot(Axis xAxis, Axis yAxis, Axis zAxis, IEnumerable<ISpacePlot> plots)
		{
			using (TempDirectory directory = new TempDirectory())
			{
				using (StreamWriter writer = new StreamWriter(Path.Combine(directory.Directory.FullName, "plot.gnu")))
				{
					List<string> plot = new List<string>();

					int number = 0;

					foreach (ISpacePlot p in plots)
					{
						if (p is SpaceArrow)
						{
							SpaceArrow a = (SpaceArrow)p;

							if (a.Head)
							{
								writer.WriteLine(string.Format(CultureInfo.InvariantCulture,
									"set arrow from {0},{1},{2} to {3},{4},{5} linecolor rgb 'blue'",
									a.Point1.X, a.Point1.Y, a.Point1.Z,
									a.Point2.X, a.Point2.Y, a.Point2.Z));
							}
							else
							{
								writer.WriteLine(string.Format(CultureInfo.InvariantCulture,
									"set arrow from {0},{1},{2} to {3},{4},{5} nohead",
									a.Point1.X, a.Point1.Y, a.Point1.Z,
									a.Point2.X, a.Point2.Y, a.Point2.Z));
							}
						}
						else
						{
							// Only non-arrow plots get data files, so an arrow followed by two
							// surfaces gives 0.data and 1.data.
							string fileName = number + ".data";

							plot.Add(p.Generate(directory.Directory.AddFile(fileName), xAxis, yAxis));

							number++;
						}
					}

					writer.WriteLine("set view equal xyz");
					writer.WriteLine("set xyplane 0");
					writer.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"set xrange [{0}:{1}]",
						xAxis.Min, xAxis.Max));
					writer.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"set yrange [{0}:{1}]",
						yAxis.Min, yAxis.Max));
					writer.WriteLine(string.Format(CultureInfo.InvariantCulture,
						"set zrange [{0}:{1}]",
						zAxis.Min, zAxis.Max));

					if (xAxis.Label != null)
					{
						writer.WriteLine("set xlabel '{0}'", xAxis.Label);
					}

					if (yAxis.Label != null)
					{
						writer.WriteLine("set ylabel '{0}'", yAxis.Label);
					}

					if (zAxis.Label != null)
					{
						writer.WriteLine("set zlabel '{0}'", zAxis.Label);
					}

					writer.WriteLine("set ticslevel 0");
					// With no data plots, "NaN notitle" still gives splot an argument, so the
					// arrows and axes can be drawn.
					writer.WriteLine("splot " + (plot.Count > 0 ? string.Join(", ", plot) : "NaN notitle"));
					// The pause keeps the gnuplot window open until return is pressed, and
					// WaitForExit blocks until then.
					writer.WriteLine("pause -1 \"Press return to continue...\"");
                
					writer.Close();
				}

				using Process process = new Process();

				process.StartInfo.FileName = "gnuplot";
				process.StartInfo.Arguments = "plot.gnu";
				process.StartInfo.WorkingDirectory = directory.Directory.FullName;
				process.Start();

				process.WaitForExit();

				if (process.ExitCode != 0)
				{
					throw new Exception("Running gnuplot failed.");
				}
			}
		}
	}
}
