/*
 * Fits effective cluster interactions by least squares. Every public Fit overload ends in the
 * private array overload. That overload builds a design matrix of multiplicity times structure
 * scaling times cluster function value for each structure and cluster, multiplies its
 * pseudo-inverse by the energy vector, and turns each coefficient into a term. The resulting
 * expansion is then evaluated on the same structures to record the root-mean-square fitting error.
 * Overloads without an evaluator create one from the lattice, and the dictionary overloads take
 * the energies from the map.
 */
using System;
using System.Collections.Generic;
using Atomic.Libraries.Mathematics;
using Atomic.Libraries.Mathematics.LinearAlgebra;
using Atomic.Libraries.Mathematics.Statistics;
using Atomic.Structures;

namespace Atomic.Clusters.Fitting
{
	/// <summary>
	/// An exact fit of a cluster expansion produced by the direct inversion method.
	/// </summary>
	[Serializable]
	public class DirectInversionClusterExpansion : ClusterExpansion
	{
		private DirectInversionClusterExpansion(Structure lattice, IEnumerable<ClusterExpansionTerm> terms)
			: base(lattice, terms)
		{
		}

		public static DirectInversionClusterExpansion Fit(Structure lattice, IEnumerable<Structure> structures, IEnumerable<double> energies, IEnumerable<ClusterClass> clusters)
		{
			return Fit(lattice, structures, energies, clusters, ClusterFunctionEvaluator.Create(lattice));
		}

		public static DirectInversionClusterExpansion Fit(Structure lattice, IEnumerable<Structure> structures, IEnumerable<double> energies, IEnumerable<ClusterClass> clusters, ClusterFunctionEvaluator evaluator)
		{
			return Fit(lattice, new List<Structure>(structures).ToArray(), new List<double>(energies).ToArray(), new List<ClusterClass>(clusters).ToArray(), evaluator);
		}

		public static DirectInversionClusterExpansion Fit(Structure lattice, IDictionary<Structure, double> energies, IEnumerable<ClusterClass> clusters)
		{
			return Fit(lattice, energies, clusters, ClusterFunctionEvaluator.Create(lattice));
		}

		public static DirectInversionClusterExpansion Fit(Structure lattice, IDictionary<Structure, double> energies, IEnumerable<ClusterClass> clusters, ClusterFunctionEvaluator evaluator)
		{
			return Fit(lattice, energies.Keys, energies.Values, clusters, evaluator);
		}

		public static DirectInversionClusterExpansion Fit(Structure lattice, IEnumerable<Structure> structures, IDictionary<Structure, double> energies, IEnumerable<ClusterClass> clusters)
		{
			return Fit(lattice, structures, energies, clusters, ClusterFunctionEvaluator.Create(lattice));
		}

		public static DirectInversionClusterExpansion Fit(Structure lattice, IEnumerable<Structure> structures, IDictionary<Structure, double> energies, IEnumerable<ClusterClass> clusters, ClusterFunctionEvaluator evaluator)
		{
			return Fit(lattice, structures, TransformEnergies(structures, energies), clusters, evaluator);
		}

		private static DirectInversionClusterExpansion Fit(Structure lattice, Structure[] structures, Double[] energies, ClusterClass[] clusters, ClusterFunctionEvaluator evaluator)
		{
			var nStructures = structures.Length;
			var nClusters = clusters.Length;

			// Empty input is rejected before any matrix is built, and there must be exactly one
			// energy per structure.
			if (nStructures == 0 || nClusters == 0)
			{
				throw new ArgumentException("At least one structure and one cluster are required.");
			}
			else if (energies.Length != nStructures)
			{
				throw new ArgumentException("Invalid number of energies.");
			}
			
			for (var i = 0; i < nClusters; i++)
			{
				// Each cluster must report the given lattice, compared with Structure's !=
				// operator.
				if (clusters[i].Lattice != lattice)
				{
					throw new ArgumentException("Clusters defined on different lattices.");
				}
			}

			// compute ECI's
			var X = new Double[nStructures, nClusters];

			for (var i = 0; i < nStructures; i++)
			{
				var scaling = StructureScaling(lattice, structures[i]);
				var j = 0;

				// Column j follows the order of the evaluator's values, which must list one value
				// per cluster in the order of the clusters array.
				foreach (var f in evaluator.Evaluate(structures[i], clusters).ToArray())
				{
					// Example: multiplicity 3, scaling 2 and function value 0.5 give the entry
					// 3.0.
					X[i, j] = clusters[j].Multiplicity * scaling * f;
					j++;
				}
			}

			// The pseudo-inverse gives the least-squares solution, with minimum norm when there
			// are more clusters than independent structures. Example: X = [[2]] and energy -4 give
			// the coefficient -2.
			var eci = SingularValueDecomposition.PseudoInverse(new Matrix(X)) * new Vector(energies);
			var result = new List<ClusterExpansionTerm>();

			for (var i = 0; i < nClusters; i++)
			{
				result.Add(new ClusterExpansionTerm(clusters[i], eci[i]));
			}

			var cexp = new DirectInversionClusterExpansion(lattice, result);

			// compute fitting rms error
			var stats = new RootMeanSquareStatistics();

			for (var i = 0; i < nStructures; i++)
			{
				// The residual of each structure is the expanded energy minus its input energy,
				// evaluated on the same structures the fit used.
				stats.Add(cexp.ExpandEnergy(structures[i], evaluator) - energies[i]);
			}

			cexp.FittingError = stats.RootMeanSquare;

			// done
			return cexp;
		}

		public Double FittingError
		{
			get;
			private set;
		}
	}
}
