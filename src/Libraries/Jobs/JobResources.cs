/*
 * Describes what a job asks the queue for: a number of nodes, processors per node and an optional
 * walltime. The defaults are one node, one processor and no walltime, and the constructors reject
 * counts below one and negative times.
 */
using System;

namespace Atomic.Libraries.Jobs
{
	[Serializable]
	public class JobResources
	{
		public TimeSpan? Time {
			get;
			private set;
		}

		public int Nodes {
			get;
			private set;
		}

		public int ProcessorsPerNode {
			get;
			private set;
		}

		public JobResources ()
			: this (1)
		{
		}

		public JobResources (int nodes)
			: this (nodes, 1)
		{
		}

		public JobResources(int nodes, int processorsPerNode)
		{
			if (nodes < 1 || processorsPerNode < 1) {
				throw new ArgumentException ();
			}
			Nodes = nodes;
			ProcessorsPerNode = processorsPerNode;
		}

		public JobResources (TimeSpan time)
			: this (time, 1)
		{
		}

		public JobResources (TimeSpan time, int nodes)
			: this (time, nodes, 1)
		{
		}

		public JobResources (TimeSpan time, int nodes, int processorsPerNode)
			: this (nodes, processorsPerNode)
		{
			if (time.Ticks < 0L) {
				throw new ArgumentException ();
			}
			Time = time;
		}
	}
}
