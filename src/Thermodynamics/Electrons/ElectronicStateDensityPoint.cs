/*
 * One sample of a density of states: an energy, the density there, and the integrated density up
 * to it, all set only by the constructor.
 */
using System;

namespace Atomic.Thermodynamics.Electrons
{
	[Serializable]
	public class ElectronicStateDensityPoint
	{
		public ElectronicStateDensityPoint(double energy, double density, double integratedDensity)
		{
			Energy = energy;
			Density = density;
			IntegratedDensity = integratedDensity;
		}

		public double Energy { get; private set; }
		public double Density { get; private set; }
		public double IntegratedDensity { get; private set; }
	}
}
