using System;
using System.Collections.Generic;
using System.Linq;

using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Plotting.Functions;
using Atomic.Libraries.Plotting.PlanePlotting;

namespace Atomic.Thermodynamics.Electrons
{
  /// <summary>
  /// Represents a spin polarized electron state density.
  /// </summary>
  [Serializable]
  public class ElectronicSpinPolarizedStateDensity
  {
    CubicSpline f;

    /// <summary>
    /// Constructs a <see cref="ElectronicSpinPolarizedStateDensity"/> instance from the
    /// specified data.
    /// </summary>
    /// <param name="points">
    /// The points.
    /// </param>
    public ElectronicSpinPolarizedStateDensity(IEnumerable<ElectronicStateDensityPoint> points)
    {
      Points = new ReadOnlyList<ElectronicStateDensityPoint>(points, (p1, p2) => p1.Energy.CompareTo(p2.Energy));

      f = new CubicSpline
      (
        new List<ElectronicStateDensityPoint>(points).ConvertAll<CubicSplinePoint>
        (
          p => new CubicSplinePoint(p.Energy, p.IntegratedDensity)
        ).ToArray()
      );
    }

    /// <summary>
    /// Gets the density of states at the specified energy.
    /// </summary>
    /// <param name="energy">
    /// The energy.
    /// </param>
    /// <returns>
    /// The density of states at the specified energy.
    /// </returns>
    public double Density(double energy)
    {
      return f.Derivative(energy);
    }

    /// <summary>
    /// Gets the integrated density of states at the specified energy.
    /// </summary>
    /// <param name="energy">
    /// The energy.
    /// </param>
    /// <returns>
    /// The integrated density of states at the specified energy.
    /// </returns>
    public double IntegratedDensity(double energy)
    {
      return f.Value(energy);
    }

    /// <summary>
    /// Gets the spin polarized points.
    /// </summary>
    public ReadOnlyList<ElectronicStateDensitySpinPolarizedPoint> SpinPolarizedPoints { get; private set; }

    /// <summary>
    /// Gets the points.
    /// </summary>
    public ReadOnlyList<ElectronicStateDensityPoint> Points { get; private set; }

    /// <summary>
    /// Represents a point in a cubic spline.
    /// </summary>
    [Serializable]
    class CubicSplinePoint
    {
      /// <summary>
      /// Constructs a <see cref="CubicSplinePoint"/> instance from the specified data.
      /// </summary>
      /// <param name="x">
      /// The x value.
      /// </param>
      /// <param name="y">
      /// The y value.
      /// </param>
      public CubicSplinePoint(double x, double y)
      {
        X = x;
        Y = y;
      }

      /// <summary>
      /// Gets the x value.
      /// </summary>
      public double X { get; private set; }

      /// <summary>
      /// Gets the y value.
      /// </summary>
      public double Y { get; private set; }
    }

    /// <summary>
    /// Represents a cubic spline.
    /// </summary>
    [Serializable]
    class CubicSpline
    {
      int n;
      double[] x;
      double[] a0;
      double[] a1;
      double[] a2;
      double[] a3;
      double y0;

      /// <summary>
      /// Constructs a <see cref="CubicSpline"/> from the specified points.
      /// </summary>
      /// <param name="points">
      /// Some points in the interpolation.
      /// The points are sorted by decreasing x, and the x values must be distinct.
      /// </param>
      public CubicSpline(CubicSplinePoint[] points)
      {
        n = points.Length - 1;

        if (n <= 0) { throw new ArgumentException("Need at least one point to build the curve."); }

        var p = new List<CubicSplinePoint>(points);
        p.Sort(ReverseCompareTo);

        x = new double[n + 1];
        var y = new double[n + 1];

        for (int i = 0; i < (n + 1); i++)
        {
          x[i] = p[i].X;
          y[i] = p[i].Y;

          if (i != 0)
          {
            if (x[i] >= x[i - 1]) { throw new ArgumentException("The points must be strictly decreasing."); }
          }
        }

        BuildCubicSpline(y);
      }

      int ReverseCompareTo(CubicSplinePoint p1, CubicSplinePoint p2)
      {
        return -p1.X.CompareTo(p2.X);
      }

      void BuildCubicSpline(double[] y)
      {
        // allocate arrays for spline coefficients
        a0 = new double[n + 1];
        a1 = new double[n + 1];
        a2 = new double[n + 1];
        a3 = new double[n + 1];

        // values above the range of x take the value of y at the largest x
        y0 = y[0];

        // get the first derivative at first data point (constant)
        var f0 = 0.0;

        // calculate spline functions
        for (int i = 0; i < n; i++)
        {
          double f1; // local variable

                       if (i + 1 == n)
                       {
                         // linear extrapolation to the last section
                         f1 = 1.5 * (y[n] - y[n - 1]) / (x[n] - x[n - 1]) - 0.5 * f0;
                       }
                       else if ((y[i + 2] - y[i + 1]) * (y[i + 1] - y[i]) <= 0) // sign changes
                       {
                         // expected derivative to be zero
                         f1 = 0.0;
                       }
                       else
                       {
                         // instead of using unitary weights, it uses the length of the interval to determine which slope to use 
                         f1 = 2.0 / ((x[i + 2] - x[i + 1]) / (y[i + 2] - y[i + 1]) + (x[i + 1] - x[i]) / (y[i + 1] - y[i]));
                       }

          var t = x[i + 1] - x[i];

          a0[i] = y[i];
          a1[i] = f0;
          a2[i] = (3.0 * (y[i + 1] - a0[i]) - (2.0 * a1[i] + f1) * t) / (t * t);
          a3[i] = (f1 - a1[i] - 2.0 * a2[i] * t) / (3.0 * t * t);
          f0 = f1;
        }

        a0[n] = y[n];
        a1[n] = f0;
        a2[n] = 0.0;
        a3[n] = 0.0;
      }

      int IndexOf(double t)
      {
        var i = 0;

        while ((i < n) && (t < x[i + 1]))
        {
          i++;
        }

        return i;
      }

      public double Value(double t)
      {
        if (t >= x[0]) { return y0; }

        var j = IndexOf(t);
        var tj = t - x[j];

        return a0[j] + (a1[j] + (a2[j] + a3[j] * tj) * tj) * tj;
      }

      public double Derivative(double t)
      {
        if (t >= x[0]) { return 0.0; }

        var j = IndexOf(t);
        var tj = t - x[j];

        return a1[j] + (2.0 * a2[j] + 3.0 * a3[j] * tj) * tj;
      }
    }
  }
}
