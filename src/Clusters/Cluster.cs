/*
 * Holds a fixed set of cluster points on a lattice, sorted by position so that the same points
 * given in any order are stored in the same order. ToString and the debugger display print the
 * positions in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;

namespace Atomic.Clusters
{
	/// <summary>
	/// A collection of unique lattice sites.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay}")]
	public class Cluster
	{
		internal Cluster(Structure lattice, IEnumerable<ClusterPoint> points, Double maxDistance)
		{
			Lattice = lattice;
			// The points are copied into a new list and sorted before they are wrapped, so
			// changing the caller's sequence afterwards has no effect.
			Points = new ReadOnlyList<ClusterPoint>(Sort(points));
			MaxDistance = maxDistance;
		}

		private static IEnumerable<ClusterPoint> Sort(IEnumerable<ClusterPoint> points)
		{
			var list = new List<ClusterPoint>(points);
			list.Sort(Comparer);

			return list;
		}

		/// <summary>
		/// Orders points by X, then Y, then Z, with exact comparison and no tolerance, so 0.1 and
		/// 0.1000001 count as different.
		/// </summary>
		private static int Comparer(ClusterPoint p1, ClusterPoint p2)
		{
			var comparison = p1.Position.X.CompareTo(p2.Position.X);

			if (comparison == 0)
			{
				comparison = p1.Position.Y.CompareTo(p2.Position.Y);
			}

			if (comparison == 0)
			{
				comparison = p1.Position.Z.CompareTo(p2.Position.Z);
			}

			return comparison;
		}

		public override string ToString()
		{
			return String.Join(", ", new List<ClusterPoint>(Points).ConvertAll(p => p.Position.ToString()));
		}

		public Structure Lattice
		{
			get;
			private set;
		}

		public ReadOnlyList<ClusterPoint> Points
		{
			get;
			private set;
		}

		public ClusterFunction ClusterFunction
		{
			get;
			private set;
		}

		public Double MaxDistance
		{
			get;
			private set;
		}

		private String DebuggerDisplay
		{
			get
			{
				return ToString();
			}
		}
	}
}
