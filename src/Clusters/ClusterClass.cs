using System;
using System.Collections.Generic;
using System.Diagnostics;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;
using Atomic.Structures.Symmetries;

namespace Atomic.Clusters
{
	/// <summary>
	/// Represents a translationally unique cluster on a lattice.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay}")]
	public partial class ClusterClass : Cluster
	{
		private Int32 multiplicity;
		private ReadOnlyList<Cluster> equivalentClusters;
		private Structure lattice;
		public IEnumerable<SpaceGroupSymmetryOperation> symmetries;

		internal ClusterClass(Structure lattice, IEnumerable<ClusterPoint> points, Double maxDistance, Int32 multiplicity, IEnumerable<SpaceGroupSymmetryOperation> symmetries)
			: base(lattice, points, maxDistance)
		{
			this.multiplicity = multiplicity;
			this.lattice = lattice;
			this.symmetries = symmetries;
		}

		private ClusterPoint CreateClusterPoint(SpaceVector position, ClusterFunctionFactor function)
		{
			return new ClusterPoint(Identify(position), position, function);
		}

		public ReadOnlyList<Cluster> EquivalentClusters
		{
			get
			{
				if (equivalentClusters == null)
				{
					equivalentClusters = new ReadOnlyList<Cluster>(FindEquivalentClusters());
				}

				return equivalentClusters;
			}
		}

		public Int32 Multiplicity
		{
			get
			{
				if (multiplicity == 0)
				{
					multiplicity = EquivalentClusters.Count;
				}

				return multiplicity;
			}
		}

		private String DebuggerDisplay
		{
			get
			{
				return ToString();
			}
		}

		public static ClusterExpansionTerm operator |(ClusterClass cluster, double coefficient)
		{
			return new ClusterExpansionTerm(cluster, coefficient);
		}

		private class DistinctClusterCollection
		{
			private Structure lattice;
			IEnumerable<SpaceGroupSymmetryOperation> symmetries;
			List<DistinctCluster> clusters;

			public DistinctClusterCollection(Structure lattice, IEnumerable<SpaceGroupSymmetryOperation> symmetries)
			{
				this.lattice = lattice;
				this.symmetries = symmetries;
				clusters = new List<DistinctCluster>();
			}

			public bool Add(SpaceVector p1, SpaceVector p2)
			{
				var cluster = new DistinctCluster(lattice, symmetries, p1, p2);

				foreach (var other in clusters)
				{
					if (other.Equals(cluster))
					{
						return false;
					}
				}

				clusters.Add(cluster);

				return true;
			}

			public int Count
			{
				get
				{
					return clusters.Count;
				}
			}
		}

		private partial class DistinctCluster
		{
			private Structure lattice;
			private List<SpaceVector> points;

			public DistinctCluster(Structure lattice, IEnumerable<SpaceGroupSymmetryOperation> symmetries, SpaceVector p1, SpaceVector p2)
			{
				this.lattice = lattice;
				points = new List<SpaceVector>();
				points.Add(p1);
				points.Add(p2);
				points.Sort(Comparer);
			}

			private double Reduce(double x)
			{
				return x - (int)x;
			}

			private int Comparer(SpaceVector p1, SpaceVector p2)
			{
				int comparison;

				if ((comparison = p1.X.CompareTo(p2.X)) == 0)
				{
					if ((comparison = p1.Y.CompareTo(p2.Y)) == 0)
					{
						comparison = p1.Z.CompareTo(p2.Z);
					}
				}

				return comparison;
			}

			public bool Equals(DistinctCluster other)
			{
				return Equals(other, 1e-5);
			}

			public bool Equals(DistinctCluster other, double tol)
			{
				return Equals(other.points[0], other.points[1], tol) || Equals(other.points[1], other.points[0], tol);
			}
		}
	}
}
