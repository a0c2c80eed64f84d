using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Atomic.Libraries;
using Atomic.Libraries.Plotting;
using Atomic.Libraries.Plotting.Functions;
using Atomic.Libraries.Plotting.PlanePlotting;

namespace Atomic.Phonons
{
  /// <summary>
  /// Represents the phonon density of states, or phonon state density.
  /// </summary>
  [Serializable]
  public class PhononStateDensity
  {
    /// <summary>
    /// Constructs a <see cref="PhononStateDensity"/> instance from the specified points.
    /// </summary>
    /// <param name="points">
    /// The points.
    /// </param>
    public PhononStateDensity(IEnumerable<PhononStateDensityPoint> points)
    {
      Points = new ReadOnlyList<PhononStateDensityPoint>
      (
        points,
        (p1, p2) => p1.Frequency.CompareTo(p2.Frequency)
      );
    }

    /// <summary>
    /// Plots the phonon state density.
    /// </summary>
    public void Plot()
    {
      Gnuplot.Plot(new FunctionPlot((IRangedFunction) StateDensityFunction));
    }

    [NonSerialized] Function stateDensityFunction;

    /// <summary>
    /// Gets a linear interpolation between data points.
    /// </summary>
    public Function StateDensityFunction
    {
      get
      {
        if (stateDensityFunction == null)
        {
          stateDensityFunction = new LinearInterpolationFunction(Points);
        }

        return stateDensityFunction;
      }
    }

    /// <summary>
    /// Gets the points.
    /// </summary>
    public ReadOnlyList<PhononStateDensityPoint> Points { get; private set; }
  }

  /// <summary>
  /// Represents a point in the phonon state density.
  /// </summary>
  [Serializable]
  [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
  public class PhononStateDensityPoint : IPoint
  {
    /// <summary>
    /// Constructs a <see cref="PhononStateDensityPoint"/> instance from the specified data.
    /// </summary>
    /// <param name="frequency">
    /// The frequency.
    /// </param>
    /// <param name="density">
    /// The density.
    /// </param>
    public PhononStateDensityPoint(double frequency, double density)
    {
      Frequency = frequency;
      Density = density;
    }

    double IPoint.X
    {
      get { return Frequency; }
    }

    double IPoint.Y
    {
      get { return Density; }
    }

    /// <summary>
    /// Gets the frequency.
    /// </summary>
    public double Frequency { get; private set; }

    /// <summary>
    /// Gets the density.
    /// </summary>
    public double Density { get; private set; }

    string DebuggerDisplay
    {
      get
      {
        return string.Format(CultureInfo.InvariantCulture, "Frequency = {0:f4}, Density = {1:f4}", Frequency, Density);
      }
    }
  }
}
