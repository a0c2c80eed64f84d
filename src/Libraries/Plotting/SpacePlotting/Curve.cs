using System;

namespace Atomic.Libraries.Plotting.SpacePlotting
{
	/// <summary>
	/// Represents a generic parameterized curve in 3-dimensional space.
	/// </summary>
	[Serializable]
	public abstract class Curve : ICurve
	{
		#region Private class: InnerCurve

		/// <summary>
		/// The inner subclass created by the static method.
		/// </summary>
		[Serializable]
		private class InnerCurve : Curve
		{
			private Func<double, ISpacePoint> f;
			
			public InnerCurve(Func<double, ISpacePoint> f)
			{
				this.f = f;
			}

			public override ISpacePoint Value(double t)
			{
				return f(t);
			}
		}

		#endregion

		#region Public members

		/// <summary>
		/// Gets the point on the curve with the specified parameter value.
		/// </summary>
		public abstract ISpacePoint Value(double t);
		
		/// <summary>
		/// Creates a parameterized curve on 3-dimensional space given a parameterized function.
		/// </summary>
		public static Curve Create(Func<double, ISpacePoint> f)
		{
			return new InnerCurve(f);
		}

		#endregion
	}
}
