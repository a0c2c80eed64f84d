/*
 * Base for functions evaluated by generated code: Value computes a result from the given
 * arguments, GeneratedCode exposes the source, and derivatives come from a dictionary supplied at
 * construction.
 */
using System;
using System.Collections.Generic;

namespace Atomic.Libraries.Mathematics.Functions.Compilation
{
	[Serializable]
	public abstract class CompiledFunction : Function
	{
		private IDictionary<Variable, Function> derivatives;

		public CompiledFunction(IDictionary<Variable, Function> derivatives)
		{
			this.derivatives = derivatives;
		}

		public abstract double Value(params double[] values);

		/// <summary>
		/// A null dictionary throws, while a variable missing from the dictionary yields 0.0, which
		/// converts to a Function.
		/// </summary>
		protected override Function ComputeDerivative(Variable variable)
		{
			if (derivatives == null) {
				throw new NotSupportedException("Higher order derivatives weren't compiled.");
			}
			if (!derivatives.ContainsKey(variable)) {
				return 0.0;
			}
			return derivatives[variable];
		}

		public abstract string GeneratedCode {
			get;
		}
	}
}
