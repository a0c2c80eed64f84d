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
