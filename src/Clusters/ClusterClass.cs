/*
 * Extends a cluster with the space-group operations of its lattice and works out, on first use,
 * its images under those operations, keeping one image for each set that differs only by a lattice
 * translation. Each image is built by transforming every point's position and finding its site
 * again through ClusterFinder. It is then compared against the images already kept with
 * IsTranslated, which relies on IsTranslation checking fractional coordinates within 1e-5. The
 * count of kept images gives the multiplicity unless a nonzero multiplicity was passed in. The
 * nested pair classes remove duplicate two-point clusters with the same translation test, and the
 * | operator pairs a cluster class with a coefficient.
 */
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
		/// <summary>
		/// Zero means not yet known; Multiplicity then fills it from the number of equivalent
		/// clusters.
		/// </summary>
		private Int32 multiplicity;
		/// <summary>
		/// Null until EquivalentClusters is first read, then cached.
		/// </summary>
		private ReadOnlyList<Cluster> equivalentClusters;
		private Structure lattice;
		/// <summary>
		/// Enumerated again on every call to FindEquivalentClusters.
		/// </summary>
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

		private Site Identify(SpaceVector position)
		{
			// A new finder is created for every position looked up.
			return new ClusterFinder(lattice).Identify(position);
		}

		/// <summary>
		/// Finds the images of this cluster under its symmetry operations, those that differ by a lattice translation only once.
		/// </summary>
		private IEnumerable<Cluster> FindEquivalentClusters()
		{
			var clusters = new List<Cluster>();

			foreach (var symmetry in symmetries)
			{
				// Each point is moved by the operation and keeps its own cluster function, so
				// images carry the same decoration as the original.
				var points = new List<ClusterPoint>(Points).ConvertAll(point => CreateClusterPoint(symmetry.Transform(point.Position), point.ClusterFunction));
				var image = new Cluster(lattice, points, MaxDistance);

				// Linear search over the images kept so far, so the work grows with the square of
				// the number of operations.
				if (!clusters.Exists(cluster => IsTranslated(cluster, image)))
				{
					clusters.Add(image);
				}
			}

			return clusters;
		}

		/// <summary>
		/// Whether the second cluster is the first one moved by a lattice translation (clusters of equal size).
		/// </summary>
		private bool IsTranslated(Cluster cluster, Cluster other)
		{
			// An empty cluster counts as a translate of anything, so for an empty cluster only the
			// first image is kept, giving multiplicity 1 when there is at least one operation.
			if (cluster.Points.Count == 0)
			{
				return true;
			}

			foreach (var point in other.Points)
			{
				// Each point of the other cluster is tried as the image of this cluster's first
				// point. The candidate translation is accepted only if it is a lattice vector and
				// every point, once shifted, lands within 1e-5 on a point of the other cluster
				// with the same function index.
				var translation = point.Position - cluster.Points[0].Position;

				if (IsTranslation(lattice, translation, 1e-5) &&
					new List<ClusterPoint>(cluster.Points).TrueForAll(p => new List<ClusterPoint>(other.Points).Exists(q => q.ClusterFunction.Index == p.ClusterFunction.Index && SpaceVector.Norm(p.Position + translation - q.Position) < 1e-5)))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Whether the vector, in the coordinates of the lattice's basis, is a translation of the lattice.
		/// </summary>
		internal static bool IsTranslation(Structure lattice, SpaceVector vector, double tolerance)
		{
			// The vector is read in the lattice's basis and split into coefficients of the lattice
			// vectors. A lattice translation has every coefficient within tolerance of an integer.
			var coordinates = lattice.Lattice.Decompose(new Position(lattice.Basis, vector)).Coordinates;

			for (var i = 0; i < 3; i++)
			{
				// Example: the coefficients (1.000003, -2, 0.5) fail on the third, since 0.5 lies
				// 0.5 from its rounded value, which is more than 1e-5.
				if (Math.Abs(coordinates[i] - Math.Round(coordinates[i])) > tolerance)
				{
					return false;
				}
			}

			return true;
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
				// A nonzero value passed to the constructor takes precedence and is returned
				// without building the equivalent clusters.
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

			/// <summary>
			/// Returns true and keeps the pair only if no stored pair equals it up to a lattice
			/// translation; duplicates are rejected and leave the collection unchanged.
			/// </summary>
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
				// The two points are kept in lexicographic order, so points[0] and points[1] are
				// fixed for the same pair given in either order.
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

			private bool Equals(SpaceVector p1, SpaceVector p2, double tol)
			{
				// Pairs p1 with this cluster's first point and requires p2 to be this cluster's
				// second point moved by the same vector, which must be a lattice translation.
				// Example: (0,0,0),(0.5,0,0) against (1,0,0),(1.5,0,0) gives the translation
				// (1,0,0), and the pairs match if that is a lattice vector.
				var translation = p1 - points[0];

				return SpaceVector.Norm(p2 - points[1] - translation) < tol && IsTranslation(lattice, translation, tol);
			}

			public bool Equals(DistinctCluster other, double tol)
			{
				// Both ways of pairing the other cluster's points are tried, so the order of the
				// two points does not affect the result.
				return Equals(other.points[0], other.points[1], tol) || Equals(other.points[1], other.points[0], tol);
			}
		}
	}
}
