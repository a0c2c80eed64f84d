using System;
using Atomic.Scripting;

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
