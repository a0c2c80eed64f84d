/*
 * Exception tied to VaspExitCode.ErrorOutOfMemory; the protected constructor restores it from
 * serialized data.
 */
namespace Atomic.Vasp
{
	[System.Serializable]
	public class VaspOutOfMemoryException : VaspException
	{
		public VaspOutOfMemoryException()
			: base(VaspExitCode.ErrorOutOfMemory)
		{
		}

		protected VaspOutOfMemoryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
