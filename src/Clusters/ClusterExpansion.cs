using System;
using System.Collections.Generic;
using System.Linq;
using Atomic.Libraries;
using Atomic.Structures;

namespace Atomic.Clusters
{
    ///
    /// Describes a cluster expansion on a specified lattice.
    /// 
    [Serializable]
    public class ClusterExpansion
    {
        #region Instance fields

        private List<ClusterClass> clusters;

        #endregion

        #region Constructors

        ///
        /// Creates an instance of the  class with the specified properties.
        /// 
        /// The lattice.
        /// The terms in the expansion.
        /// Thrown if the terms are defined on different lattices.
        public ClusterExpansion(Structure lattice, IEnumerable<ClusterExpansionTerm> terms)
        {
            clusters = new List<ClusterClass>();

            foreach (var term in terms)
            {
                if (lattice == null)
                {
                    lattice = term.Cluster.Lattice;
                }
                if (term.Cluster.Lattice != lattice)
                {
                    throw new ArgumentException("Cluster defined on a different lattice.");
                }
                clusters.Add(term.Cluster);
            }

            Lattice = lattice;
            Terms = new ReadOnlyList<ClusterExpansionTerm>(terms);
        }

        protected static IEnumerable<double> TransformEnergies(IEnumerable<Structure> structures, IDictionary<Structure, double> energies)
        {
            foreach (var s in structures)
            {
                yield return energies[s];
            }
        }

        #endregion

        #region Properties

        ///
        /// Gets the lattice.
        /// 
        public Structure Lattice { get; private set; }

        ///
        /// Gets a list of the terns in the cluster expansion.
        /// 
        public ReadOnlyList<ClusterExpansionTerm> Terms { get; private set; }

        #endregion

        #region Methods

        ///
        /// Expands the total energy of the structure in terms of cluster functions.
        /// 
        /// The structure.
        /// 
        /// The total energy of the structure expanded in terms of cluster functions.
        /// 
        public double ExpandEnergy(Structure structure)
        {
            return ExpandEnergy(structure, ClusterFunctionEvaluator.Create(Lattice));
        }

        ///
        /// Expands the total energy of the structure in terms of cluster functions.
        /// 
        /// The structure.
        /// The use of clusterFunctionEvaluator.
        /// 
        /// The total energy of the structure expanded in terms of cluster functions.
        /// 
        public virtual double ExpandEnergy(Structure structure, ClusterFunctionEvaluator evaluator)
        {
            double result = 0;
            double scaling = StructureScaling(structure);

            int index = 0;
            foreach (double value in evaluator.Evaluate(structure, clusters.ToArray()).ToArray())
            {
                ClusterExpansionTerm term = Terms[index++];
                result += value * term.Coefficient * term.Cluster.Multiplicity * scaling;
            }

            return result;
        }

        ///
        /// Gets the number of repititions of the base lattice that fit into the specified structure.
        /// 
        /// The structure.
        /// Thrown if the specified structure can't be
        /// obtained from the base lattice by contraction.
        /// 
        /// The number of repititions.
        /// 
        public double StructureScaling(Structure structure)
        {
            return StructureScaling(Lattice, structure);
        }

        ///
        /// Gets the number of repititions of the specified lattice that fit into the specified structure.
        /// 
        /// The lattice.
        /// The structure.
        /// Thrown if the specified structure can't be
        /// obtained from the specified lattice by contraction.
        /// 
        /// The number of repititions.
        /// 
        public static double StructureScaling(Structure lattice, Structure structure)
        {
            if (structure.Sites.Count % lattice.Sites.Count != 0)
            {
                throw new ArgumentException("Invalid scaling of the structure.");
            }
            return 1.0 / lattice.Sites.Count * structure.Sites.Count;
        }

        #endregion
    }
}
