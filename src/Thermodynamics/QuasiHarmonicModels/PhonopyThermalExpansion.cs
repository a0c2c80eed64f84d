/*
 * Holds temperature, volume and expansion rows from phonopy-qha and exposes them as
 * piecewise-linear functions of temperature. The volume and relative-expansion interpolations are
 * built from Entries on first access and cached in non-serialized fields, so a deserialized
 * instance rebuilds them when asked. The explicit IFunction.Value returns the interpolated volume,
 * and the two Plot methods pass the matching interpolation to Gnuplot.
 */
using System;
using System.Collections.Generic;

using Atomic.Libraries;
using Atomic.Libraries.Plotting;
using Atomic.Libraries.Plotting.Functions;
using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Plotting.PlanePlotting;

namespace Atomic.Thermodynamics.QuasiHarmonicModels
{
    [Serializable]
	public class PhonopyThermalExpansion : IFunction
	{
		public PhonopyThermalExpansion(IEnumerable<PhonopyThermalExpansionEntry> entries)
		{
			// Entries are given a comparison on Temperature, which is the x-axis of both
			// interpolations.
			Entries = new ReadOnlyList<PhonopyThermalExpansionEntry>(
				entries,
				delegate (PhonopyThermalExpansionEntry e1, PhonopyThermalExpansionEntry e2)
				{
					return e1.Temperature.CompareTo(e2.Temperature);
				});
		}

		double IFunction.Value(double x)
		{
			return VolumeFunction.Value(x);
		}

		public void Plot()
		{
			Gnuplot.Plot(new IPlot[] { new FunctionPlot((IRangedFunction)VolumeFunction) });
		}

		public void PlotRelativeLinearExpansion()
		{
			Gnuplot.Plot(new IPlot[] { new FunctionPlot((IRangedFunction)RelativeLinearExpansionFunction) });
		}

		public ReadOnlyList<PhonopyThermalExpansionEntry> Entries { get; private set; }

		[NonSerialized]
		private LinearInterpolationFunction volumeFunction = null;

		public IFunction VolumeFunction
		{
			get
			{
				if (this.volumeFunction == null)
				{
					// Copies Entries into a List so that ConvertAll can map each row to a
					// (temperature, volume) point.
					this.volumeFunction = new LinearInterpolationFunction((new List<PhonopyThermalExpansionEntry>(Entries))
						.ConvertAll<IPoint>((PhonopyThermalExpansionEntry p) => new PlaneVector(p.Temperature, p.Volume)));
				}

				return this.volumeFunction;
			}
		}

		[NonSerialized]
		private LinearInterpolationFunction relativeLinearExpansionFunction = null;

		public IFunction RelativeLinearExpansionFunction
		{
			get
			{
				if (this.relativeLinearExpansionFunction == null)
				{
					this.relativeLinearExpansionFunction = new LinearInterpolationFunction((new List<PhonopyThermalExpansionEntry>(Entries))
						.ConvertAll<IPoint>((PhonopyThermalExpansionEntry p) => new PlaneVector(p.Temperature, p.RelativeLinearExpansion)));
				}

				return this.relativeLinearExpansionFunction;
			}
		}
	}
}
