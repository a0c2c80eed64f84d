/*
 * Ionic relaxation preset that passes true, true, false to IonicRelaxation, so it differs from
 * FullIonicRelaxation only in the third flag.
 */
using System;

namespace Atomic.Vasp.Options
{
	[Serializable]
	public class ConstantVolumeIonicRelaxation : IonicRelaxation
	{
		public ConstantVolumeIonicRelaxation()
			: base(true, true, false)
		{
		}

		public ConstantVolumeIonicRelaxation(IonicRelaxationAlgorithm algorithm, int? steps, double? scalingConstant)
			: base(true, true, false, algorithm, steps, scalingConstant)
		{
		}
	}
}
