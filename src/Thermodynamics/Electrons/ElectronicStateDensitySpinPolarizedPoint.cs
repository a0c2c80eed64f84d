/*
 * A density-of-states sample with separate spin-up and spin-down values. The base Density and
 * IntegratedDensity hold the sums of the two spins, so code that reads only the base point sees
 * the total; for example, up 1.2 and down 0.8 give a base density of 2.0.
 */
using System;

namespace Atomic.Thermodynamics.Electrons
{
	[Serializable]
	public class ElectronicStateDensitySpinPolarizedPoint : ElectronicStateDensityPoint
	{
		public ElectronicStateDensitySpinPolarizedPoint(double energy, double spinUpDensity, double spinDownDensity,
			double integratedSpinUpDensity, double integratedSpinDownDensity)
			: base(energy, spinUpDensity + spinDownDensity, integratedSpinUpDensity + integratedSpinDownDensity)
		{
			SpinUpDensity = spinUpDensity;
			SpinDownDensity = spinDownDensity;
			IntegratedSpinUpDensity = integratedSpinUpDensity;
			IntegratedSpinDownDensity = integratedSpinDownDensity;
		}

		public double SpinUpDensity { get; private set; }
		public double SpinDownDensity { get; private set; }
		public double IntegratedSpinUpDensity { get; private set; }
		public double IntegratedSpinDownDensity { get; private set; }
	}
}
