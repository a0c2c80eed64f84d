/*
 * Draws plots by writing a gnuplot script and data files into a temporary directory, then running
 * gnuplot there and waiting for it to exit. Arrows become "set arrow" lines written straight into
 * the script. Every other plot becomes a numbered data file of x y pairs plus one entry in a
 * single plot command. A function plot is written either as its interpolation points or as 2500
 * even samples. The directory and its files are deleted once gnuplot returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Atomic.Libraries.Plotting.PlanePlotting;

namespace Atomic.Libraries.Plotting
{
    public static class Gnuplot
    {
        public static void Plot(params IPlot[] plots)
        {
            Plot(plots.AsEnumerable());
        }

        public static void Plot(IEnumerable<IPlot> plots)
        {
            using (var tempDirectory = new TempDirectory())
            {
                // write plot file
                using (var writer = new StreamWriter(Path.Combine(tempDirectory.Directory.FullName,
                                                                  "plot.gnu")))
                {
                    // Entries for the final plot command, one per non-arrow plot.
                    var commands = new List<string>();
                    // Arrow endpoints, used only when nothing but arrows is plotted.
                    var ends = new List<Functions.IPoint>();
                    // Names the data files 0.data, 1.data and so on; it advances only for
                    // non-arrow plots, so arrows leave no gaps in the numbering.
                    int index = 0;
                    foreach (var plot in plots)
                    {
                        // add data and corresponding command
                        if (plot is Arrow)
                        {
                            var arrow = (Arrow)plot;
                            ends.AddRange(new[] { arrow.Point1, arrow.Point2 });
                            // Headed arrows are drawn in blue; headless ones keep gnuplot's
                            // default color.
                            if (arrow.Head)
                            {
                                writer.WriteLine(
                                    String.Format(CultureInfo.InvariantCulture,
                                                  "set arrow from {0},{1} to {2},{3} linecolor rgb 'blue'",
                                                  arrow.Point1.X, arrow.Point1.Y,
                                                  arrow.Point2.X, arrow.Point2.Y));
                            }
                            else
                            {
                                writer.WriteLine(
                                    String.Format(CultureInfo.InvariantCulture,
                                                  "set arrow from {0},{1} to {2},{3} nohead",
                                                  arrow.Point1.X, arrow.Point1.Y,
                                                  arrow.Point2.X, arrow.Point2.Y));
                            }
                        }
                        else
                        {
                            string fileName = index + ".data";
                            WriteData(plot, Path.Combine(tempDirectory.Directory.FullName, fileName));
                            if (plot.Name != null)
                            {
                                // Function plots add "with lines"; other plots get an empty style,
                                // so gnuplot's default point style applies.
                                commands.Add(String.Format("'{0}' using 1:2 {1} title '{2}'",
                                                           fileName,
                                                           (plot is FunctionPlot ? "with lines" : ""),
                                                           plot.Name));
                            }
                            else
                            {

                                commands.Add(String.Format("'{0}' using 1:2 {1} notitle",
                                                           fileName,
                                                           (plot is FunctionPlot ? "with lines" : "")));
                            }
                            index++;
                        }
                    }

                    if (commands.Count == 0)
                    {
                        // arrows alone: plot their ends as dots, which give gnuplot the ranges
                        WriteData(new DataPlot(ends), Path.Combine(tempDirectory.Directory.FullName, "0.data"));
                        // The name 0.data is free here, because an empty commands list means no
                        // data file was written.
                        commands.Add("'0.data' using 1:2 with dots notitle");
                    }

                    // write plot command
                    writer.WriteLine("plot " + String.Join(", ", commands));
                    // pause -1 keeps the plot window open until return is pressed, so WaitForExit
                    // below blocks until then.
                    writer.WriteLine("pause -1 \"Press return to continue...\"");
                    writer.Close();
                }

                // plot
                using var process = new Process();
                // gnuplot is started by name, and the script path is relative, so it resolves
                // against the working directory set below.
                process.StartInfo.FileName = "gnuplot";
                process.StartInfo.Arguments = "plot.gnu";
                process.StartInfo.WorkingDirectory = tempDirectory.Directory.FullName;
                process.Start();
                process.WaitForExit();
                // A nonzero exit code is reported only as a generic Exception.
                if (process.ExitCode != 0)
                {
                    throw new Exception("Running gnuplot failed.");
                }
            }
        }

        /// <summary>
        /// Dispatches on the runtime type; any IPlot other than DataPlot or FunctionPlot throws
        /// NotSupportedException.
        /// </summary>
        private static void WriteData(IPlot plot, String fileName)
        {
            if (plot is DataPlot)
            {
                WriteData((DataPlot)plot, fileName);
            }
            else if (plot is FunctionPlot)
            {
                WriteData((FunctionPlot)plot, fileName);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private static void WriteData(DataPlot plot, String fileName)
        {
            using (var writer = new StreamWriter(fileName))
            {
                foreach (var point in plot.Points)
                {
                    // Invariant culture keeps the decimal separator a period whatever the current
                    // locale.
                    writer.WriteLine(
                        String.Format(CultureInfo.InvariantCulture,
                                      "{0} {1}", point.X, point.Y));
                }
                writer.Close();
            }
        }

        private static void WriteData(FunctionPlot plot, String fileName)
        {
            // An interpolation function is written as its own points, so XMin and XMax are not
            // used.
            if (plot.Function is Functions.LinearInterpolationFunction)
            {
                WriteData(new DataPlot(
                              ((Functions.LinearInterpolationFunction)plot.Function).Points,
                              plot.Name), fileName);
            }
            else
            {
                var points = new List<Functions.IPoint>();
                const int n = 2500;
                for (int i = 0; i < n; i++)
                {
                    // Sample i lies at XMin + (XMax − XMin)·i/2499, so i = 0 gives XMin and i =
                    // 2499 gives XMax; on [0, 1] the step is about 0.0004.
                    Double x = plot.XMin + (plot.XMax - plot.XMin) * i / (n - 1);
                    Double y = plot.Function.Value(x);
                    points.Add(new Mathematics.PlaneVector(x, y));
                }
                WriteData(new DataPlot(points, plot.Name), fileName);
            }
        }
    }
}
