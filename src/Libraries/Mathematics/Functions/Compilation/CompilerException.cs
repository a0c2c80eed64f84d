/*
 * An exception whose message describes a failed compilation and which keeps the compiler's error
 * collection for callers to read through Errors.
 */
#region Using Directives

using System.CodeDom.Compiler;

#endregion

namespace Atomic.Libraries.Mathematics.Functions.Compilation
{
	[System.Serializable]
	public class CompilerException : System.Exception
	{
		private CompilerErrorCollection errors;

		public CompilerException(string message, CompilerErrorCollection errors) : base(message)
		{
			this.errors = errors;
		}

		public CompilerErrorCollection Errors { get { return errors; } }
	}
}
