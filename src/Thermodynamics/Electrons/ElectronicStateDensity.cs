/*
 * Reads an electronic density-of-states text file into points shifted by a given Fermi energy and
 * hands them to the base class, which fits a cubic spline to the integrated density and takes its
 * derivative as the density. When the first point is spin-polarized, the constructor also splits
 * every point into separate spin-up and spin-down densities. The raw file text is kept so Plot can
 * reparse the columns on its own. The public Test samples Density onto a grid held in shared
 * fields, and the private Test, FindFermiLevel and FindDensityIntegral read that grid, so the
 * public Test must run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Plotting;
using Atomic.Libraries.Plotting.Functions;
using Atomic.Libraries.Plotting.PlanePlotting;

namespace Atomic.Thermodynamics.Electrons
{
  /// <summary>
  /// Represents the electronic density of states, or the electronic state density.
  /// </summary>
  [Serializable]
  public class ElectronicStateDensity : ElectronicSpinPolarizedStateDensity
  {
    /// <summary>
    /// Raw file text that Plot reparses; its energies are not shifted by the Fermi energy.
    /// </summary>
    string Data;
    /// <summary>
    /// Sampling grid filled by the public Test: n samples starting at e1 with step de = (e2 - e1) /
    /// n, so the last sample is e2 - de rather than e2.
    /// </summary>
    int n;
    double e1;
    double e2;
    double de;
    double[] energies;
    double[] densities;

    /// <summary>
    /// Constructs a <see cref="ElectronicStateDensity"/> instance from the specified
    /// Fermi energy and density of states file.
    /// </summary>
    /// <param name="fermiEnergy">
    /// The Fermi energy, subtracted from the energies in the file.
    /// </param>
    /// <param name="file">
    /// The file holding the electronic density of states.
    /// </param>
    public ElectronicStateDensity(double fermiEnergy, FileInfo file)
      : base(Read(fermiEnergy, file))
    {
      // The file is read again here because the static Read cannot store anything on the instance.
      Data = System.IO.File.ReadAllText(file.FullName);

      // Only the first point is checked, so the file is assumed to use one column layout
      // throughout.
      if ((Points.Count > 0) && (Points[0] is ElectronicStateDensitySpinPolarizedPoint))
      {
        var sp1 = new List<ElectronicStateDensityPoint>();
        var sp2 = new List<ElectronicStateDensityPoint>();

        foreach (var p in Points)
        {
          // Each spin channel gets its own points, so each gets its own spline of its integrated
          // density.
          sp1.Add(new ElectronicStateDensityPoint(p.Energy, ((ElectronicStateDensitySpinPolarizedPoint) p).SpinUpDensity, ((ElectronicStateDensitySpinPolarizedPoint) p).IntegratedSpinUpDensity));
          sp2.Add(new ElectronicStateDensityPoint(p.Energy, ((ElectronicStateDensitySpinPolarizedPoint) p).SpinDownDensity, ((ElectronicStateDensitySpinPolarizedPoint) p).IntegratedSpinDownDensity));
        }

        SpinUpDensity = new ElectronicSpinPolarizedStateDensity(sp1);
        SpinDownDensity = new ElectronicSpinPolarizedStateDensity(sp2);
      }
    }

    /// <summary>
    /// Skips six header lines, collapses repeated spaces so each column yields one token, and
    /// builds points; for example "-1.5 0.2 3.0" with fermiEnergy 1.0 gives energy -2.5, density
    /// 0.2 and integrated density 3.0.
    /// </summary>
    static IEnumerable<ElectronicStateDensityPoint> Read(double fermiEnergy, FileInfo file)
    {
      var densityOfStates = new List<ElectronicStateDensityPoint>();

      var lines = new List<string>(System.IO.File.ReadLines(file.FullName));
      lines.RemoveRange(0, 6);

      foreach (var line in lines)
      {
        var trimmed = line.Trim();
        if (trimmed == "") { continue; }
        while (trimmed.Contains("  ")) { trimmed = trimmed.Replace("  ", " "); }
        var values = trimmed.Split(new[] { ' ', '\t' });

        if (values.Length == 3)
        {
          var energy = double.Parse(values[0], CultureInfo.InvariantCulture) - fermiEnergy;
          var dos = (double.Parse(values[1], CultureInfo.InvariantCulture));
          var integratedDos = double.Parse(values[2], CultureInfo.InvariantCulture);
          densityOfStates.Add(new ElectronicStateDensityPoint(energy, dos, integratedDos));
        }
        else if (values.Length == 5)
        {
          var energy = double.Parse(values[0], CultureInfo.InvariantCulture) - fermiEnergy;
          var spinUpDensity = double.Parse(values[1], CultureInfo.InvariantCulture);
          var spinDownDensity = double.Parse(values[2], CultureInfo.InvariantCulture);
          var integratedSpinUpDensity = double.Parse(values[3], CultureInfo.InvariantCulture);
          var integratedSpinDownDensity = double.Parse(values[4], CultureInfo.InvariantCulture);
          densityOfStates.Add(
            new ElectronicStateDensitySpinPolarizedPoint(
              energy, spinUpDensity, spinDownDensity, integratedSpinUpDensity, integratedSpinDownDensity));
        }
        else
        {
          // Any column count other than three or five aborts the whole read.
          throw new NotSupportedException();
        }
      }

      return densityOfStates;
    }

    /// <summary>
    /// Gets the spin up density.
    /// </summary>
    public ElectronicSpinPolarizedStateDensity SpinUpDensity { get; private set; }
    
    /// <summary>
    /// Gets the spin down density.
    /// </summary>
    public ElectronicSpinPolarizedStateDensity SpinDownDensity { get; private set; }

    public void Test(
      out LinearInterpolationFunction f,
      out LinearInterpolationFunction cv)
    {
      // With these bounds de = 32.13734987 / 12505, about 0.00257.
      n = 12505;
      e1 = -20.21425944;
      e2 = 11.92309043;
      de = (e2 - e1) / n;

      energies = new double[n];
      densities = new double[n];

      for (int i = 0; i < n; i++)
      {
        var energy = e1 + i * de;
        energies[i] = energy;
        densities[i] = Density(energy);
      }

      f = new LinearInterpolationFunction(new IPoint[0]);
      cv = new LinearInterpolationFunction(new IPoint[0]);

      // Twenty temperatures, 100 to 2000 in steps of 100; Add returns a new function, so each
      // result is reassigned.
      for (var temperature = 100.0; temperature <= 2000.0; temperature += 100.0)
      {
        double f0;
        double cv0;

        Test(temperature, out f0, out cv0);
        f = f.Add(temperature, f0);
        cv = cv.Add(temperature, cv0);
      }

      Gnuplot.Plot(new FunctionPlot(f, 0.0, 2000.0, "F^el"));
    }

    void Test(double t, out double f, out double cv)
    {
      // The temperature-dependent level is found first because every Fermi weight below uses it.
      var mu = FindFermiLevel(t);

      var kB = 8.617385692256675e-05;
      var s = 0.0;
      var ne = 0.0;

      int i;

      for (i = 0; i < n; i++)
      {
        var energy = energies[i];
        var ff = FermiDistribution(energy, t, mu);
        var density = densities[i];

        s += energy * ff * density * de;

        if (energy < mu)
        {
          ne += energy * density * de;
        }
      }

      // The thermally weighted band energy minus the energy of states filled below mu.
      var en = s - ne;

      // The entropy and heat-capacity integrals run over mu ± 20 kB t in 200 steps from the lower
      // end; at t = 1000 the window is about ±1.72 with step about 0.0172, and inside it ff stays
      // far enough from 0 and 1 that both logarithms stay finite.
      var ee1 = mu + 20 * kB * t;
      var ee2 = mu - 20 * kB * t;
      var dee = (ee1 - ee2) / 200;
      var sc = 0.0;
      cv = 0.0;

      for (i = 0; i < 200; i++)
      {
        var energy = ee2 + dee * i;
        var ff = FermiDistribution(energy, t, mu);

        var s1 = Density(energy) * (ff * Math.Log(ff) + (1.0 - ff) * Math.Log(1.0 - ff));
        sc -= kB * s1 * dee;
        cv += Density(energy) * Math.Exp((energy - mu) / (kB * t)) * Math.Pow(ff * (energy - mu) / t, 2.0) / kB * dee;
      }

      // Free energy is energy minus temperature times entropy; both results are then divided by
      // the same constant.
      f = en - t * sc;
      f = f / 48;
      cv = cv / 48;
    }

    double FermiDistribution(double e, double t, double mu)
    {
      var kB = 8.617385692256675e-05;
      // Gives 0.5 at e = mu; for large (e - mu) the exponential overflows to infinity and the
      // result becomes 0.
      return 1.0 / (Math.Exp((e - mu) / (kB * t)) + 1.0);
    }

    double FindFermiLevel(double t)
    {
      // Reference electron count at mu = 0 and t = 0.5; the bisection then seeks the mu in [-0.6,
      // 0.9] whose count at temperature t matches it.
      var n0 = FindDensityIntegral(0.0, 0.5);

      return RootFinder.Bisection((x) => FindDensityIntegral(x, t) - n0, -0.6, 0.9, 20);
    }

    double FindDensityIntegral(double mu, double t)
    {
      var n0 = 0.0;
      var d0 = 0.0;

      for (int i = 0; i < n; i++)
      {
        var energy = energies[i];
        var ff = FermiDistribution(energy, t, mu);
        var density = ff * densities[i];
        // Trapezoid rule with d0 starting at zero, so the first sample contributes only half a
        // step.
        n0 += 0.5 * (density + d0) * de;
        d0 = density;
      }

      return n0;
    }
    
    /// <summary>
    /// Plots the density of states.
    /// </summary>
    public void Plot()
    {
      // Uses the first three columns only; the third is added negated and drawn as the "-g2" curve
      // beside the density.
      var dosFunction = new LinearInterpolationFunction(new IPoint[0]);
      LinearInterpolationFunction idosFunction = null;

      var minEnergy = double.PositiveInfinity;
      var maxEnergy = double.NegativeInfinity;
      var lines = Data.Split(new[] { '\n' });

      for (int lineIndex = 6; lineIndex < lines.Length; lineIndex++)
      {
        var trimmed = lines[lineIndex].Trim();

        if (trimmed != "")
        {
          while (trimmed.Contains("  ")) { trimmed = trimmed.Replace("  ", " "); }
          var values = trimmed.Split(new[] { ' ' });

          var energy = double.Parse(values[0], CultureInfo.InvariantCulture);
          var dos = double.Parse(values[1], CultureInfo.InvariantCulture);
          dosFunction = dosFunction.Add(energy, dos);

          if (values.Length >= 2)
          {
            if (idosFunction == null) { idosFunction = new LinearInterpolationFunction(new IPoint[0]); }
            var idos = double.Parse(values[2], CultureInfo.InvariantCulture);
            idosFunction = idosFunction.Add(energy, -idos);
          }

          minEnergy = Math.Min(energy, minEnergy);
          maxEnergy = Math.Max(energy, maxEnergy);
        }
      }

      if (idosFunction == null)
      {
        Gnuplot.Plot(new FunctionPlot(dosFunction, minEnergy, maxEnergy, "g"));
      }
      else
      {
        Gnuplot.Plot(new FunctionPlot(dosFunction, minEnergy, maxEnergy, "g1"), new FunctionPlot(idosFunction, minEnergy, maxEnergy, "-g2"));
      }
    }
  }
}
