/*
 * Represents real functions of one variable and lets them be combined with arithmetic operators.
 * Create wraps a delegate or an IFunction in the private InnerFunction. Each operator returns a
 * new InnerFunction whose lambda captures its operands and evaluates them again on every Value
 * call, so an expression such as f * 2 + g builds nested delegates rather than values. The
 * implicit conversion from double lets a constant stand in wherever a Function operand is
 * expected.
 */
using System;

namespace Atomic.Libraries.Plotting.Functions
{
	[Serializable]
	public abstract class Function : IFunction
	{
		public abstract double Value(double x);

		protected Function() { }

		/// <summary>
		/// The operand is captured rather than sampled, so any later change in its behaviour shows
		/// up in the result.
		/// </summary>
		public static Function Create(IFunction f)
		{
			return Create((double x) => f.Value(x));
		}

		public static Function Create(Func<double, double> f)
		{
			return new InnerFunction(f);
		}

		public static implicit operator Function(double a)
		{
			return Create((double x) => a);
		}

		public static Function operator +(Function f, Function g)
		{
			return Create((double x) => f.Value(x) + g.Value(x));
		}

		public static Function operator +(Function f, double a)
		{
			return Create((double x) => f.Value(x) + a);
		}

		/// <summary>
		/// Reuses the Function + double overload because addition commutes; subtraction and
		/// division below need their own double-first lambdas.
		/// </summary>
		public static Function operator +(double a, Function f)
		{
			return f + a;
		}

		public static Function operator -(Function f)
		{
			return Create((double x) => -f.Value(x));
		}

		public static Function operator -(Function f, Function g)
		{
			return Create((double x) => f.Value(x) - g.Value(x));
		}

		public static Function operator -(Function f, double a)
		{
			return Create((double x) => f.Value(x) - a);
		}

		public static Function operator -(double a, Function f)
		{
			return Create((double x) => a - f.Value(x));
		}

		public static Function operator *(Function f, Function g)
		{
			return Create((double x) => f.Value(x) * g.Value(x));
		}

		public static Function operator *(Function f, double a)
		{
			return Create((double x) => f.Value(x) * a);
		}

		public static Function operator *(double a, Function f)
		{
			return f * a;
		}

		/// <summary>
		/// A zero divisor gives infinity or NaN by double arithmetic, for example 1 / 0 evaluates
		/// to positive infinity.
		/// </summary>
		public static Function operator /(Function f, Function g)
		{
			return Create((double x) => f.Value(x) / g.Value(x));
		}

		public static Function operator /(Function f, double a)
		{
			return Create((double x) => f.Value(x) / a);
		}

		public static Function operator /(double a, Function f)
		{
			return Create((double x) => a / f.Value(x));
		}

		[Serializable]
		private class AddFunction : Function
		{
			public AddFunction(IFunction f, IFunction g)
			{
				this.f = f;
				this.g = g;
			}

			public override double Value(double x)
			{
				return this.f.Value(x) + this.g.Value(x);
			}

			private IFunction f;
			private IFunction g;
		}

		[Serializable]
		private class InnerFunction : Function
		{
			public InnerFunction(Func<double, double> f)
			{
				this.f = f;
			}

			public override double Value(double x)
			{
				return this.f(x);
			}

			private Func<double, double> f;
		}
	}
}
