/*
 * Only code inside the class can create an instance, and RUn has an empty body.
 */
using System;

namespace Atomic.Clusters.Fitting
{
	[Serializable]
	public class SimpleClusterExpansion
	{
		private SimpleClusterExpansion()
		{
		}

		public void RUn()
		{
			
		}
	}
}
