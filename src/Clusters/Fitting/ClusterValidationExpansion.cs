/*
 * Cluster expansion fitted from a structure-to-energy map, with a validation score and per-atom
 * reference energies. The dictionary overload splits the map into keys and values for another Fit
 * overload.
 */
using System;
using System.Collections.Generic;
using Atomic.Libraries;
using Atomic.Structures;

namespace Atomic.Clusters.Fitting
{
	[Serializable]
	public partial class ClusterValidationExpansion : ClusterExpansion
	{
		/// <summary>
		/// Private, so instances come only from Fit.
		/// </summary>
		private ClusterValidationExpansion()
			: base(null, null)
		{
		}

		public static ClusterValidationExpansion Fit(IDictionary<Structure, double> energies, IEnumerable<ClusterClass> clusters)
		{
			return Fit(energies.Keys, energies.Values, clusters);
		}

		public Double ClusterValidationScore
		{
			get;
			private set;
		}

		public ReadOnlyDictionary<Atom, Double> ReferenceEnergies
		{
			get;
			private set;
		}
	}
}
