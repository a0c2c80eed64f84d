using System;

namespace Atomic.Libraries.Plotting.SpacePlotting
{
	/// <summary>
	/// Represents a generic 2-dimensional surface.
	/// </summary>
	[Serializable]
	public abstract class Surface : ISurface
	{
		#region Private class: InnerSurface

		/// <summary>
		/// The inner subclass created by the static method.
		/// </summary>
		[Serializable]
		private class InnerSurface : Surface
		{
			private Func<double, double, double> f;
			
			public InnerSurface(Func<double, double, double> f)
			{
				this.f = f;
			}

			public override double Value(double x, double y)
			{
				return f(x, y);
			}
		}

		#endregion

		#region Public members

		/// <summary>
		/// Gets the point on the surface with the specified parameter value.
		/// </summary>
		public abstract double Value(double x, double y);
		
		/// <summary>
		/// Creates a 2-dimensional surface given a parameterized function over space.
		/// </summary>
		public static Surface Create(Func<double, double, double> f)
		{
			return new InnerSurface(f);
		}

		#endregion
	}
}
