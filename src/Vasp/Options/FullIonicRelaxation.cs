/*
 * Ionic relaxation preset that sets all three IonicRelaxation flags true, optionally with an
 * algorithm, step count and scaling constant.
 */
using System;

namespace Atomic.Vasp.Options
{
	[Serializable]
	public class FullIonicRelaxation : IonicRelaxation
	{
		public FullIonicRelaxation()
			: base(true, true, true)
		{
		}

		public FullIonicRelaxation(IonicRelaxationAlgorithm algorithm, int? steps, double? scalingConstant)
			: base(true, true, true, algorithm, steps, scalingConstant)
		{
		}
	}
}
