using System;
using System.Collections.Generic;
using Atomic.Libraries.Mathematics;
using System.IO;
using Atomic.Interfaces.Phonopy;
using Atomic.Libraries;
using Atomic.Phonons;
using Atomic.Structures;
using Atomic.Thermodynamics.QuasiHarmonicModels;
using Xunit;

namespace Atomic.Tests
{
	public class PhononTests
	{
		const double kB = 8.617332478E-05;

		// A Debye density of states of one atom, 9 nu^2 / nuD^3 up to nuD (THz): 3 modes in all.
		static PhononStateDensity Debye(double nuD)
		{
			var points = new List<PhononStateDensityPoint>();
			for (var i = 0; i <= 500; i++)
				points.Add(new PhononStateDensityPoint(nuD * i / 500, 9 * nuD * nuD * i * i / 250000 / Math.Pow(nuD, 3)));
			return new PhononStateDensity(points);
		}

		[Fact]
		public void FrozenPhononAtZoneBoundaryGivesSixDisplacedStructures()
		{
			var a = 4.05;
			var q = new SpaceVector(2 * Math.PI / a, 0, 0);
			var generator = FrozenPhononDisplacementGenerator.Generate(Structure.CreateFaceCenteredCubicStructure(a, "Al", SpaceVector.Zero), q, 0.02);
			Assert.Equal(4, generator.SuperStructure.Sites.Count);
			Assert.Equal(6, generator.DisplacedStructures.Count);
			foreach (var structure in generator.DisplacedStructures)
			{
				var total = SpaceVector.Zero;
				foreach (var site in structure.Sites)
				{
					var u = ((DisplacedAtom)site.Atom).Displacement;
					Assert.Equal(0.02, SpaceVector.Norm(u), 9);
					total += u;
				}
				// Half of the atoms move one way, half the other at the X point.
				Assert.True(SpaceVector.Norm(total) < 1e-9);
			}
			Assert.Equal(0.02, Math.Abs(((DisplacedAtom)generator.DisplacedStructures[0].Sites[0].Atom).Displacement.X), 9);
		}

		[Fact]
		public void HarmonicHeatCapacityReachesDulongPetit()
		{
			var properties = HarmonicModel.Generate(Debye(5), 1);
			Assert.Equal(1, properties.AtomsPerPrimitiveCell);
			Assert.InRange(properties.HeatCapacityFunction.Value(2000) / (3 * kB), 0.99, 1.0);
			// The zero-point energy of a Debye solid is 9/8 h nuD.
			Assert.Equal(9.0 / 8 * 4.135667662E-15 * 5E+12, properties.ZeroPointEnergy, 5);
		}

		[Fact]
		public void StateDensityAndBranchesInterpolateBetweenPoints()
		{
			var density = new PhononStateDensity(new[] { new PhononStateDensityPoint(3, 6), new PhononStateDensityPoint(1, 2) });
			Assert.Equal(4, density.StateDensityFunction.Value(2), 12);
			Assert.Equal(0, density.StateDensityFunction.Value(4));

			var lattice = Structure.CreateFaceCenteredCubicStructure(4.05).Lattice;
			var gamma = new PhononDispersionPoint(new Position(lattice, SpaceVector.Zero), 0, 0);
			var x = new PhononDispersionPoint(new Position(lattice, new SpaceVector(0, 0.5, 0.5)), 1, 8);
			var dispersion = new PhononDispersion(new[] { new PhononDispersionBranch(new[] { x, gamma }) }, new[] { new SpaceVector(0, 0.5, 0.5) });
			Assert.Equal(2, dispersion.Branches[0].Density(0.25), 12);
			Assert.Equal(1, dispersion.SymmetryPoints[0].Distance);
		}
	
		[Fact]
		public void PhonopyDisplacesOneAtomOfFaceCenteredCubicSupercell()
		{
			var generator = PhonopyDisplacementGenerator.Generate(Structure.CreateFaceCenteredCubicStructure(4.05, "Al", SpaceVector.Zero), 2, 2, 2);
			Assert.Equal(8, generator.SuperStructure.Sites.Count);
			var displaced = Assert.Single(generator.DisplacedStructures);
			var moves = new List<double>();
			for (var i = 0; i < 8; i++)
				moves.Add(SpaceVector.Norm(displaced.Sites[i].Position.PhysicalCoordinates - generator.SuperStructure.Sites[i].Position.PhysicalCoordinates));
			moves.Sort();
			Assert.Equal(0.01, moves[7], 6);
			Assert.Equal(0, moves[6], 6);
		}

		[Fact]
		public void QuasiHarmonicExpansionWithEvenNumberOfVolumes()
		{
			// E = B (V - V0)^2 / 2 V0 with B = 0.5 eV/A^3, V0 = 16.6 A^3; Grueneisen parameter 2.
			var entries = new List<QuasiHarmonicModelVolumeEntry>();
			for (var i = 0; i < 6; i++)
			{
				var v = 16 + 0.4 * i;
				entries.Add(new QuasiHarmonicModelVolumeEntry(v, 0.25 * (v - 16.6) * (v - 16.6) / 16.6, HarmonicModel.Generate(Debye(8 * Math.Pow(16.6 / v, 2)), 1)));
			}
			using (var directory = new TempDirectory())
			{
				new PhonopyQuasiHarmonicModel(entries).Write(directory.Directory);
				var model = PhonopyQuasiHarmonicModel.Read(directory.Directory);
				Assert.Equal(6, model.VolumeEntries.Count);
				Assert.Equal(18.0, model.VolumeEntries[5].Volume, 6);

				var expansion = model.ThermalExpansion.VolumeFunction;
				Assert.InRange(expansion.Value(10), 16.6, 16.8);
				Assert.True(expansion.Value(600) - expansion.Value(300) > 0.1);
			}
		}
	}
}
