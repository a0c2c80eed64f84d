/*
 * Carries the requested structure, its subdirectory, and read-only views of the structures and
 * energies so far to PrepareNextStructure handlers. Handlers set the inherited Cancel to stop
 * generation or Error to mark the structure as failed.
 */
using System;
using System.ComponentModel;
using System.IO;
using Atomic.Libraries;
using Atomic.Structures;

namespace Atomic.Clusters.Fitting
{
	[Serializable]
	public class AutomaticClusterExpansionNextStructureEventArgs : CancelEventArgs
	{
		public AutomaticClusterExpansionNextStructureEventArgs(Structure structure, ReadOnlyList<Structure> currentStructures, ReadOnlyDictionary<Structure, double> currentEnergies)
		{
			Structure = structure;
			CurrentStructures = currentStructures;
			CurrentEnergies = currentEnergies;
			Error = false;
		}

		public Structure Structure
		{
			get;
			private set;
		}

		public DirectoryInfo Directory
		{
			get;
			// Assigned by the fitter after construction.
			internal set;
		}

		public ReadOnlyList<Structure> CurrentStructures
		{
			get;
			private set;
		}

		public ReadOnlyDictionary<Structure, double> CurrentEnergies
		{
			get;
			private set;
		}

		public Boolean Error
		{
			get;
			set;
		}
	}
}
