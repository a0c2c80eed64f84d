using System;
using Atomic.Libraries.Plotting.Functions;

namespace Atomic.Libraries.Plotting.PlanePlotting
{
	/// <summary>
	/// Represents a function over an interval, which is discretely sampled for plotting purposes.
	/// </summary>
	[Serializable]
	public class FunctionPlot : IPlot
	{
		#region Constructors

		/// <summary>
		/// Creates a function plot.
		/// </summary>
		public FunctionPlot(IFunction function, double xMin, double xMax)
			: this(function, xMin, xMax, null)
		{
		}

		/// <summary>
		/// Creates a function plot.
		/// </summary>
		public FunctionPlot(IFunction function, double xMin, double xMax, string name)
		{
			Function = function;
			XMin = xMin;
			XMax = xMax;
			Name = name;
		}
		
		/// <summary>
		/// Creates a function plot.
		/// </summary>
		public FunctionPlot(IRangedFunction function)
			: this(function, null)
		{
		}

		/// <summary>
		/// Creates a function plot.
		/// </summary>
		public FunctionPlot(IRangedFunction function, string name)
			: this(function, function.XMin, function.XMax, name)
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the function which is being plotted.
		/// </summary>
		public IFunction Function { get; private set; }

		/// <summary>
		/// Gets the lower x-bound of the plot.
		/// </summary>
		public double XMin { get; private set; }
		
		/// <summary>
		/// Gets the upper x-bound of the plot.
		/// </summary>
		public double XMax { get; private set; }

		/// <summary>
		/// Gets the name associated with the function.  This may be <c>null</c> if no name was given.
		/// </summary>
		public string Name { get; private set; }

		#endregion
	}
}
