namespace Atomic.Vasp
{
	/// <summary>
	/// Exit codes of a VASP run that mean more than a plain failure.
	/// </summary>
	public static class VaspExitCode
	{
		/// <summary>
		/// VASP ran out of memory.
		/// </summary>
		public const int ErrorOutOfMemory = 41;
	}
}
