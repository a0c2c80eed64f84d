using System;
using System.Collections.Generic;
using System.Linq;

using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Plotting;
using Atomic.Libraries.Plotting.Functions;
using Atomic.Libraries.Plotting.PlanePlotting;
using Atomic.Structures;

namespace Atomic.Phonons
{
  /// <summary>
  /// Represents the phonon dispersion relation.
  /// </summary>
  [Serializable]
  public class PhononDispersion
  {
    /// <summary>
    /// Constructs a <see cref="PhononDispersion"/> instance from the specified
    /// branches.
    /// </summary>
    /// <param name="branches">
    /// The branches in the dispersion relation.
    /// </param>
    public PhononDispersion(IEnumerable<PhononDispersionBranch> branches)
    {
      if (branches == null) { throw new ArgumentNullException(); }
      Branches = new ReadOnlyList<PhononDispersionBranch>(branches);
      SymmetryPoints = new ReadOnlyList<PhononDispersionSymmetryPoint>(new PhononDispersionSymmetryPoint[0]);
    }

    /// <summary>
    /// Constructs a <see cref="PhononDispersion"/> instance from the specified
    /// branches and symmetry points.
    /// </summary>
    /// <param name="branches">
    /// The branches in the dispersion relation.
    /// </param>
    /// <param name="symmetryPoints">
    /// The high-symmetry points.
    /// </param>
    public PhononDispersion(IEnumerable<PhononDispersionBranch> branches, IEnumerable<PhononDispersionSymmetryPoint> symmetryPoints)
      : this(branches)
    {
      if (symmetryPoints == null) { throw new ArgumentNullException(); }
      SymmetryPoints = new ReadOnlyList<PhononDispersionSymmetryPoint>(symmetryPoints);
    }

    /// <summary>
    /// Constructs a <see cref="PhononDispersion"/> instance from the specified
    /// branches and symmetry points.
    /// </summary>
    /// <param name="branches">
    /// The branches in the dispersion relation.
    /// </param>
    /// <param name="symmetryPoints">
    /// The high-symmetry points.
    /// </param>
    public PhononDispersion(IEnumerable<PhononDispersionBranch> branches, IEnumerable<SpaceVector> symmetryPoints)
      : this(branches, CreateSymmetryPoints(branches, symmetryPoints))
    {
    }

    static IEnumerable<PhononDispersionSymmetryPoint> CreateSymmetryPoints(IEnumerable<PhononDispersionBranch> branches, IEnumerable<SpaceVector> symmetryPoints)
    {
      var previousDistance = double.NegativeInfinity;
      foreach (var symmetryPoint in symmetryPoints)
      {
        var distance0 = double.PositiveInfinity;
        PhononDispersionPoint point0 = null;

        foreach (var branch in branches)
        {
          foreach (var point in branch.Points)
          {
            var distance = SpaceVector.Norm(symmetryPoint - point.ReciprocalPosition.Coordinates);

            if (point.Distance >= previousDistance && distance < distance0)
            {
              distance0 = distance;
              point0 = point;
            }
          }
        }

        if (point0 == null ||
          distance0 > 1.0e-6) { throw new Exception("Could find reciprocal high-symmetry point."); }

        previousDistance = point0.Distance;
        yield return new PhononDispersionSymmetryPoint(point0.ReciprocalPosition, point0.Distance, null);
      }
    }

    /// <summary>
    /// Plots the branches of the dispersion relation together with the high-symmetry points.
    /// </summary>
    public void Plot()
    {
      var maxDistance = 0.0;

      foreach (var branch in Branches)
      {
        foreach (var point in branch.Points)
        {
          maxDistance = Math.Max(maxDistance, point.Distance);
        }
      }

      {
        var plots = new List<IPlot>();
        plots.AddRange(new List<PhononDispersionBranch>(Branches).ConvertAll(f => new FunctionPlot(f, 0.0, maxDistance)));

        foreach (var symmetryPoint in SymmetryPoints)
        {
          plots.Add(new Line(new PlaneVector(symmetryPoint.Distance, 0.0), new PlaneVector(symmetryPoint.Distance, 10.0)));
        }

        Gnuplot.Plot(plots);
      }
    }

    /// <summary>
    /// Gets the branches in the dispersion relation.
    /// </summary>
    public ReadOnlyList<PhononDispersionBranch> Branches { get; private set; }

    /// <summary>
    /// Gets the high-symmetry points.
    /// </summary>
    public ReadOnlyList<PhononDispersionSymmetryPoint> SymmetryPoints { get; private set; }
  }

  /// <summary>
  /// Represents a branch in the phonon dispersion relation.
  /// </summary>
  [Serializable]
  public class PhononDispersionBranch : IFunction
  {
    [NonSerialized] LinearInterpolationFunction function;

    /// <summary>
    /// Constructs a <see cref="PhononDispersionBranch"/> instance from the specified points.
    /// </summary>
    /// <param name="points">
    /// The points in the branch.
    /// </param>
    public PhononDispersionBranch(IEnumerable<PhononDispersionPoint> points)
    {
      Points = new ReadOnlyList<PhononDispersionPoint>(points, (p1, p2) => p1.Distance.CompareTo(p2.Distance));
    }

    double IFunction.Value(double x)
    {
      return Frequency(x);
    }

    /// <summary>
    /// Gets the value of a linear interpolation between data points.
    /// </summary>
    /// <param name="distance">
    /// The position along the branch.
    /// </param>
    /// <returns>
    /// The value of a linear interpolation between data points.
    /// </returns>
    public double Frequency(double distance)
    {
      PreparePlot();

      return function.Value(distance);
    }

    /// <summary>
    /// Plots the branch.
    /// </summary>
    public void Plot()
    {
      PreparePlot();

      Gnuplot.Plot(new FunctionPlot(function));
    }

    void PreparePlot()
    {
      if (function == null)
      {
        function = new LinearInterpolationFunction(
          new List<PhononDispersionPoint>(Points).ConvertAll
          (
            p => (IPoint) new PlaneVector(p.Distance, p.Frequency)
          ));
      }
    }

    /// <summary>
    /// Gets the points in the branch.
    /// </summary>
    public ReadOnlyList<PhononDispersionPoint> Points { get; private set; }
  }

  /// <summary>
  /// Represents a point in the phonon dispersion relation.
  /// </summary>
  [Serializable]
  public class PhononDispersionPoint
  {
    /// <summary>
    /// Constructs a <see cref="PhononDispersionPoint"/> instance from the specified
    /// data.
    /// </summary>
    /// <param name="reciprocalPosition">
    /// The position in reciprocal space.
    /// </param>
    /// <param name="distance">
    /// The distance.
    /// </param>
    /// <param name="frequency">
    /// The phonon frequency.
    /// </param>
    public PhononDispersionPoint(Position reciprocalPosition, double distance, double frequency)
    {
      ReciprocalPosition = reciprocalPosition;
      Distance = distance;
      Frequency = frequency;
    }

    /// <summary>
    /// Gets the position in reciprocal space.
    /// </summary>
    public Position ReciprocalPosition { get; private set; }

    /// <summary>
    /// Gets the distance.
    /// </summary>
    public double Distance { get; private set; }

    /// <summary>
    /// Gets the frequency.
    /// </summary>
    public double Frequency { get; private set; }
  }

  /// <summary>
  /// Represents a high-symmetry point in the phonon dispersion relation.
  /// </summary>
  [Serializable]
  public class PhononDispersionSymmetryPoint
  {
    /// <summary>
    /// Constructs a <see cref="PhononDispersionSymmetryPoint"/> instance from the specified
    /// data.
    /// </summary>
    /// <param name="reciprocalPosition">
    /// The position in reciprocal space.
    /// </param>
    /// <param name="distance">
    /// The distance.
    /// </param>
    /// <param name="label">
    /// The label.
    /// </param>
    public PhononDispersionSymmetryPoint(Position reciprocalPosition, double distance, string label)
    {
      ReciprocalPosition = reciprocalPosition;
      Distance = distance;
      Label = label;
    }

    /// <summary>
    /// Gets the position in reciprocal space.
    /// </summary>
    public Position ReciprocalPosition { get; private set; }

    /// <summary>
    /// Gets the distance.
    /// </summary>
    public double Distance { get; private set; }

    /// <summary>
    /// Gets the label.
    /// </summary>
    public string Label { get; private set; }
  }
}
