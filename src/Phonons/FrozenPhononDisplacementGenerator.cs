/*
 * Builds frozen-phonon structures for one wave vector: a supercell commensurate with it, plus six
 * copies whose atoms are displaced along a longitudinal and two transverse polarizations, each
 * with both signs. Generate finds the repetition counts with Solve, builds the polarizations with
 * CreatePolarizations and applies them site by site with CreateDisplacedStructure. Plot reuses the
 * same polarization construction at unit amplitude to draw the displacement pattern over a 4 × 4 ×
 * 4 block of the base structure.
 */
using System;
using System.Collections.Generic;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Plotting;
using Atomic.Libraries.Plotting.SpacePlotting;
using Atomic.Structures;

namespace Atomic.Phonons
{
    /// <summary>
    /// Instances come only from Generate, and every property is set once in the constructor.
    /// </summary>
    [Serializable]
    public class FrozenPhononDisplacementGenerator
    {
        private FrozenPhononDisplacementGenerator(Structure baseStructure, SpaceVector waveVector, int n1, int n2, int n3, Structure superStructure, double displacement, params Structure[] displacedStructures)
        {
            this.BaseStructure = baseStructure;
            this.WaveVector = waveVector;
            this.N1 = n1;
            this.N2 = n2;
            this.N3 = n3;
            this.SuperStructure = superStructure;
            this.Displacement = displacement;
            this.DisplacedStructures = new ReadOnlyList<Structure>(displacedStructures);

            // AllStructures lists the undisplaced supercell first, then the displaced ones in the
            // order +e1, +e2, +e3, -e1, -e2, -e3 as passed by Generate.
            List<Structure> allStructures = new List<Structure>();
            allStructures.Add(this.SuperStructure);
            allStructures.AddRange(displacedStructures);
            this.AllStructures = new ReadOnlyList<Structure>(allStructures);
        }

        public static FrozenPhononDisplacementGenerator Generate(Structure structure, SpaceVector waveVector)
        {
            // Uses an amplitude of 0.015 when none is given.
            return Generate(structure, waveVector, 0.015);
        }
        public static FrozenPhononDisplacementGenerator Generate(Structure structure, SpaceVector waveVector, double displacement)
        {
            // if the structure is not a trivial single atom structure, throw an exception
            if (structure.Sites.Count != 1 || structure.Sites[0].Position.PhysicalCoordinates != SpaceVector.Zero)
            {
                throw new NotSupportedException("Only trivial single atom structures are supported currently.");
            }

            SpaceVector A = structure.Lattice.A.PhysicalCoordinates;
            SpaceVector B = structure.Lattice.B.PhysicalCoordinates;
            SpaceVector C = structure.Lattice.C.PhysicalCoordinates;

            int n1, n2, n3;
            // Each count is the smallest repetition along that lattice vector for which the wave
            // is periodic, so the supercell spans whole wavelengths in every direction.
            Solve(A, waveVector, out n1);
            Solve(B, waveVector, out n2);
            Solve(C, waveVector, out n3);

            Structure superStructure = structure.Repeat(n1, n2, n3);

            SpaceVector polarization1, polarization2, polarization3;
            CreatePolarizations(A, B, C, waveVector, displacement, out polarization1, out polarization2, out polarization3);

            Structure structure1 = CreateDisplacedStructure(superStructure, waveVector, polarization1);
            Structure structure2 = CreateDisplacedStructure(superStructure, waveVector, polarization2);
            Structure structure3 = CreateDisplacedStructure(superStructure, waveVector, polarization3);
            // The negated polarizations give the opposite-sign displacement of each mode.
            Structure structure4 = CreateDisplacedStructure(superStructure, waveVector, -polarization1);
            Structure structure5 = CreateDisplacedStructure(superStructure, waveVector, -polarization2);
            Structure structure6 = CreateDisplacedStructure(superStructure, waveVector, -polarization3);

            return new FrozenPhononDisplacementGenerator(structure, waveVector, n1, n2, n3, superStructure, displacement, structure1, structure2, structure3, structure4, structure5, structure6);
        }

        private static void Solve(SpaceVector A, SpaceVector q, out int n)
        {
            // Tries n = 1 to 32 and returns the first n where exp(i q·nA) lies within 1e-8 of 1,
            // meaning q·nA is a multiple of 2π; q·A = π/2 gives n = 4, and q·A = 0 gives n = 1.
            n = 1;
            while (n <= 32)
            {
                Complex value = Complex.Exp(Complex.I * SpaceVector.Dot(q, n * A));
                if (Complex.Abs(value - 1.0) < 1e-8)
                {
                    return;
                }
                n++;
            }

            throw new Exception("No superstructure solution found.");
        }
        private static void CreatePolarizations(SpaceVector A, SpaceVector B, SpaceVector C, SpaceVector q, double c, out SpaceVector e1, out SpaceVector e2, out SpaceVector e3)
        {
            // e1 is the longitudinal polarization: the direction of q scaled to length c.
            e1 = SpaceVector.UnitVector(q) * c;

            // e2 is the longest of e1 × A, e1 × B and e1 × C, taking the lattice vector least
            // parallel to q, weighted by its length, to get a well-defined transverse direction.
            e2 = SpaceVector.Cross(e1, A);
            if (SpaceVector.Norm(SpaceVector.Cross(e1, B)) > SpaceVector.Norm(e2))
            {
                e2 = SpaceVector.Cross(e1, B);
            }
            if (SpaceVector.Norm(SpaceVector.Cross(e1, C)) > SpaceVector.Norm(e2))
            {
                e2 = SpaceVector.Cross(e1, C);
            }
            // Rescaling gives e2 length c, perpendicular to e1.
            e2 = SpaceVector.UnitVector(e2) * c;

            // e3 completes a right-handed orthogonal triple, also of length c.
            e3 = SpaceVector.UnitVector(SpaceVector.Cross(e1, e2)) * c;
        }
        private static Structure CreateDisplacedStructure(Structure structure, SpaceVector q, SpaceVector e)
        {
            List<Site> sites = new List<Site>();
            foreach (Site site in structure.Sites)
            {
                // Each atom moves by e · cos(q·r), the real part of the plane wave at its
                // position; at q·r = π the displacement is -e.
                SpaceVector displacement = e * Complex.Re(Complex.Exp(Complex.I * SpaceVector.Dot(q, site.Position.PhysicalCoordinates)));
                // The new position is given in Cartesian coordinates through the standard basis,
                // and the atom is wrapped in a DisplacedAtom carrying its displacement.
                sites.Add(new Site(new DisplacedAtom(site.Atom, displacement), new Position(Basis.StandardBasis, site.Position.PhysicalCoordinates + displacement)));
            }

            return new Structure(structure.Lattice, sites);
        }

        public static IEnumerable<ISpacePlot> PlotLattice(Lattice lattice)
        {
            // Yields the edges of the cell parallelepiped: 3 from the origin, 6 from each vector
            // to a sum of two, and 6 from each pair sum to A + B + C, which is 15 lines with the
            // last three edges drawn twice.
            foreach (SpaceVector vector1 in new SpaceVector[] { lattice.A.PhysicalCoordinates, lattice.B.PhysicalCoordinates, lattice.C.PhysicalCoordinates })
            {
                yield return new SpaceLine(SpaceVector.Zero, vector1);

                foreach (SpaceVector vector2 in new SpaceVector[] { lattice.A.PhysicalCoordinates, lattice.B.PhysicalCoordinates, lattice.C.PhysicalCoordinates })
                {
                    if (vector1 != vector2)
                    {
                        yield return new SpaceLine(vector1, vector1 + vector2);

                        foreach (SpaceVector vector3 in new SpaceVector[] { lattice.A.PhysicalCoordinates, lattice.B.PhysicalCoordinates, lattice.C.PhysicalCoordinates })
                        {
                            if (vector1 != vector3 && vector2 != vector3)
                            {
                                yield return new SpaceLine(vector1 + vector2, vector1 + vector2 + vector3);
                            }
                        }
                    }
                }
            }
        }

        public void Plot()
        {
            Structure baseStructure = this.BaseStructure;
            Structure superStructure = this.SuperStructure;

            // The 4 × 4 × 4 block and the unit amplitude serve display only, and only the
            // longitudinal polarization is drawn.
            Structure repeatedStructure = baseStructure.Repeat(4, 4, 4);

            SpaceVector polarization1, polarization2, polarization3;
            CreatePolarizations(baseStructure.Lattice.A.PhysicalCoordinates, baseStructure.Lattice.B.PhysicalCoordinates, baseStructure.Lattice.C.PhysicalCoordinates, this.WaveVector, 1, out polarization1, out polarization2, out polarization3);
            SpaceVector polarization = polarization1;

            List<ISpacePlot> spacePlots = new List<ISpacePlot>();
            if (baseStructure.Lattice is FaceCenteredCubicLattice)
            {
                spacePlots.AddRange(((FaceCenteredCubicLattice)baseStructure.Lattice).PlotWignerSeitzCell());
            }
            spacePlots.AddRange(PlotLattice(baseStructure.Lattice));
            spacePlots.AddRange(PlotLattice(superStructure.Lattice));

            // This arrow runs from the origin along q with length 2π/|q|, the wavelength; |q| = π
            // gives length 2.
            SpaceVector nq = 2 * Math.PI * SpaceVector.UnitVector(this.WaveVector) / SpaceVector.Norm(this.WaveVector);
            spacePlots.Add(new SpaceArrow(SpaceVector.Zero, nq));
            spacePlots.Add(new SpaceDataPlot(new List<Site>(repeatedStructure.Sites).ConvertAll<ISpacePoint>(delegate(Site site) { return site.Position.PhysicalCoordinates; })));
            foreach (Site site in repeatedStructure.Sites)
            {
                SpaceVector displacement = polarization * Complex.Re(Complex.Exp(Complex.I * SpaceVector.Dot(this.WaveVector, site.Position.PhysicalCoordinates)));
                spacePlots.Add(new SpaceArrow(site.Position.PhysicalCoordinates, site.Position.PhysicalCoordinates + displacement));
            }

            Gnuplot3.Plot(new Axis(0.0, 10.0), new Axis(0.0, 10.0), new Axis(0.0, 10.0), spacePlots);
        }

        /// <summary>
        /// N1, N2 and N3 are the repetition counts found by Solve for the A, B and C lattice
        /// vectors.
        /// </summary>
        public Structure BaseStructure { get; private set; }
        public SpaceVector WaveVector { get; private set; }
        public int N1 { get; private set; }
        public int N2 { get; private set; }
        public int N3 { get; private set; }
        public Structure SuperStructure { get; private set; }
        public double Displacement { get; private set; }
        public ReadOnlyList<Structure> DisplacedStructures { get; private set; }
        public ReadOnlyList<Structure> AllStructures { get; private set; }
    }
}
