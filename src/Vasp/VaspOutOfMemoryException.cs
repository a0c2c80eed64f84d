namespace Atomic.Vasp
{
	[System.Serializable]
	public class VaspOutOfMemoryException : VaspException
	{
		public VaspOutOfMemoryException()
			: base(VaspExitCode.ErrorOutOfMemory)
		{
		}
	}
}
