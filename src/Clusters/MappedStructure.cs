using System;
using System.Collections.Generic;
using System.Diagnostics;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;
using Atomic.Structures.Symmetries;

namespace Atomic.Clusters
{
    ///
    /// Describes a structure contained within a lattice made from the same atomic structures.
    /// 
    [Serializable]
    [DebuggerDisplay("{Formula}")]
    public partial class MappedStructure : Structure
    {
        #region Instance fields

        private IDictionary<Site, Site> mapping;

        #endregion

        #region Constructors

        private MappedStructure(Structure baseLattice, Structure baseStructure, Structure expandedLattice, IEnumerable<SpaceVector> translations, SpaceMatrix strain, IEnumerable<MappedSite> sites, IDictionary<Site, Site> mapping)
            : base(expandedLattice.Basis, expandedLattice.Lattice, sites)
        {
            BaseLattice = baseLattice;
            BaseStructure = baseStructure;
            ExpandedLattice = expandedLattice;
            Translations = new ReadOnlyList<SpaceVector>(translations);
            Strain = strain;
            this.mapping = mapping;
        }

        #endregion

        #region Properties

        ///
        /// Gets the base structure.
        /// 
        /// 
        /// The base structure.
        /// 
        public Structure BaseStructure { get; private set; }

        ///
        /// Gets the base lattice.
        /// 
        /// 
        /// The base lattice.
        /// 
        public Structure BaseLattice { get; private set; }

        ///
        /// Gets the expanded lattice.
        /// 
        /// 
        /// The expanded lattice.
        /// 
        public Structure ExpandedLattice { get; private set; }

        ///
        /// Gets the strain.
        /// 
        /// 
        /// The strain.
        /// 
        public SpaceMatrix Strain { get; private set; }

        ///
        /// Gets the translations.
        /// 
        /// 
        /// The translations.
        /// 
        public ReadOnlyList<SpaceVector> Translations { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Maps the specified structure onto the specified lattice: finds how the structure's cell is made of lattice
        /// cells, repeats the lattice sites into that cell and maps each site of the structure onto the nearest of them.
        /// </summary>
        /// <param name="lattice">The lattice.</param>
        /// <param name="structure">The structure.</param>
        /// <returns>The mapped structure.</returns>
        /// <exception cref="ArgumentException">Thrown if the structure's cell isn't made of lattice cells.</exception>
        public static MappedStructure MapStructure(Structure lattice, Structure structure)
        {
            CheckLattice(lattice);
            CheckStructure(structure);

            // The structure's cell vectors in lattice coordinates, rounded to whole cells.
            var cells = lattice.Lattice.InversePhysicalMap * structure.Lattice.PhysicalMap;
            var entries = new double[3, 3];
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++)
                {
                    entries[i, j] = Math.Round(cells[i, j]);
                    if (Math.Abs(cells[i, j] - entries[i, j]) > 0.1)
                    {
                        throw new ArgumentException("The structure's cell isn't made of lattice cells.");
                    }
                }
            }
            var supercell = new SpaceMatrix(entries);
            var basis = lattice.Basis;
            Func<SpaceVector, SpaceVector> toBasis = v => basis.Decompose(new Position(lattice.Lattice, v)).Coordinates;
            var expanded = Lattice.Parse(basis, toBasis(supercell.A1), toBasis(supercell.A2), toBasis(supercell.A3));
            var strain = structure.Lattice.PhysicalMap * expanded.InversePhysicalMap - SpaceMatrix.Identity;

            // The lattice translations within the structure's cell, searched in the box around its corners.
            var min = new int[3];
            var max = new int[3];
            for (var corner = 0; corner < 8; corner++)
            {
                var v = supercell * new SpaceVector(corner & 1, (corner >> 1) & 1, (corner >> 2) & 1);
                for (var i = 0; i < 3; i++)
                {
                    min[i] = Math.Min(min[i], (int)Math.Floor(v[i]));
                    max[i] = Math.Max(max[i], (int)Math.Ceiling(v[i]));
                }
            }
            var inverse = SpaceMatrix.Inverse(supercell);
            var translations = new List<SpaceVector>();
            for (var i = min[0]; i <= max[0]; i++)
            {
                for (var j = min[1]; j <= max[1]; j++)
                {
                    for (var k = min[2]; k <= max[2]; k++)
                    {
                        var f = inverse * new SpaceVector(i, j, k);
                        if (f.X > -1e-8 && f.X < 1 - 1e-8 && f.Y > -1e-8 && f.Y < 1 - 1e-8 && f.Z > -1e-8 && f.Z < 1 - 1e-8)
                        {
                            translations.Add(toBasis(new SpaceVector(i, j, k)));
                        }
                    }
                }
            }

            var expandedSites = new List<Site>();
            foreach (var translation in translations)
            {
                foreach (var site in lattice.Sites)
                {
                    expandedSites.Add(new ExpandedLatticeSite(site, new Position(basis, basis.Decompose(site.Position).Coordinates + translation)));
                }
            }
            var expandedLattice = new Structure(basis, expanded, expandedSites);

            // Each structure site onto the nearest expanded-lattice site, compared in the cell coordinates.
            var mapping = new Dictionary<Site, Site>();
            var sites = new List<MappedSite>();
            foreach (var site in structure.Sites)
            {
                var coordinates = structure.Lattice.Decompose(site.Position).Coordinates;
                Site nearest = null;
                var distance = double.MaxValue;
                foreach (var expandedSite in expandedSites)
                {
                    var d = coordinates - expanded.Decompose(expandedSite.Position).Coordinates;
                    d = new SpaceVector(d.X - Math.Round(d.X), d.Y - Math.Round(d.Y), d.Z - Math.Round(d.Z));
                    if (SpaceVector.Norm(expanded.PhysicalMap * d) < distance)
                    {
                        distance = SpaceVector.Norm(expanded.PhysicalMap * d);
                        nearest = expandedSite;
                    }
                }
                var mapped = new MappedSite(site, nearest);
                mapping[nearest] = mapped;
                sites.Add(mapped);
            }

            return new MappedStructure(lattice, structure, expandedLattice, translations, strain, sites, mapping);
        }

        ///
        /// Maps the given cluster to the the expanded lattice of this mapped structure.
        /// 
        /// The cluster.
        /// 
        /// The specified cluster mapped to the the expanded lattice of this mapped structure.
        /// 
        public ClusterClass MapCluster(ClusterClass cluster)
        {
            var symmetries = new List<SpaceGroupSymmetryOperation>();
            foreach (var symmetry in cluster.symmetries)
            {
                foreach (var translation in Translations)
                {
                    symmetries.Add
                        (new SpaceGroupSymmetryOperation
                             (null,
                              symmetry.Rotation,
                              symmetry.Translation + translation));
                }
            }

            return new ClusterClass(ExpandedLattice, cluster.Points, cluster.MaxDistance, 0, symmetries);
        }

        ///
        /// Maps the given clusters to the the expanded lattice of this mapped structure.
        /// 
        /// The clusters.
        /// 
        /// The specified cluster mapped to the the expanded lattice of this mapped structure.
        /// 
        public IEnumerable<ClusterClass> MapClusters(IEnumerable<ClusterClass> clusters)
        {
            return new List<ClusterClass>(clusters).ConvertAll(cluster => MapCluster(cluster));
        }

        ///
        /// Maps the given cluster expansion term to the the expanded lattice of this mapped structure.
        /// 
        /// The term.
        /// 
        /// The specified cluster expansion term mapped to the the expanded lattice of this mapped structure.
        /// 
        public ClusterExpansionTerm MapClusterExpansionTerm(ClusterExpansionTerm term)
        {
            return new ClusterExpansionTerm(MapCluster(term.Cluster), term.Coefficient);
        }

        ///
        /// Maps the given cluster expansion terms to the the expanded lattice of this mapped structure.
        /// 
        /// The terms.
        /// 
        /// The specified cluster expansion terms mapped to the the expanded lattice of this mapped structure.
        /// 
        public IEnumerable<ClusterExpansionTerm> MapClusterExpansionTerms(IEnumerable<ClusterExpansionTerm> terms)
        {
            return new List<ClusterExpansionTerm>(terms).ConvertAll(term => MapClusterExpansionTerm(term));
        }

        ///
        /// Gets the value of the specified cluster function in this structure.
        /// 
        /// The cluster.
        /// 
        /// The value of the specified cluster function in this structure.
        /// 
        public double ClusterValue(ClusterClass cluster)
        {
            var value = 0.0;
            foreach (var equivalentCluster in cluster.EquivalentClusters)
            {
                var product = 1.0;
                foreach (var point in equivalentCluster.Points)
                {
                    var mapped = mapping[point.LatticeSite];
                    product *= point.ClusterFunction.Value(mapped.Atom);
                }
                value += product;
            }
            value /= cluster.Multiplicity;
            return value;
        }

        ///
        /// Gets the value a linear combination of cluster functions.
        /// 
        /// The terms.
        /// 
        /// The value a linear combination of cluster functions.
        /// 
        public double ClusterValue(params ClusterExpansionTerm[] terms)
        {
            var value = 0.0;
            foreach (var term in terms)
            {
                value += term.Coefficient * ClusterValue(term.Cluster);
            }
            return value;
        }

        #endregion

        #region Checks

        private static void CheckLattice(Structure lattice)
        {
            foreach (var site in lattice.Sites)
            {
                if (site.Atom is PlaceholderAtom)
                {
                    return;
                }
            }
            throw new ArgumentException
                ("Need at least one site with a placeholder in the lattice.");
        }

        private static void CheckStructure(Structure structure)
        {
            foreach (var site in structure.Sites)
            {
                if (site.Atom is PlaceholderAtom)
                {
                    throw new ArgumentException
                        ("Structure can't contain placeholder sites.");
                }

            }
        }
        #endregion
    }
}
