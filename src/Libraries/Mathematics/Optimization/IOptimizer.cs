#region Using Directives

using System;

using Atomic.Libraries.Mathematics.Functions;

#endregion

namespace Atomic.Libraries.Mathematics.Optimization
{
    /// <summary>Basic class for optimization:::: Mathematics/Optimization/Optimizer.</summary>
    public interface IOptimizer
    {
        /// <summary>
        ///  Run optimization.
        /// </summary>
        /// <param name="initialPoint">The point from which to commence the optimization.</param>
        /// <returns>The result of the optimization.</returns>
        IOptimizerResult Run(IPoint initialPoint);

        /// <summary>
        /// Run optimization.
        /// </summary>
        /// <param name="initialAssignments">The assignments from which to commence the optimization.</param>
        /// <returns>The result of the optimization.</returns>
        IOptimizerResult Run(params VariableAssignment[] initialAssignments);
    }

    /// <summary>Basic results class for optimization::::Core/Optimization/Optimizer.</summary>
    public interface IOptimizerResult
    {
        /// <summary>Whether convergence was achieved.</summary>
        Boolean Status { get; }

        /// <summary>The optimal point found by optimization.</summary>
        IPoint OptimalPoint { get; }

        /// <summary>The value of the function at the optimal point.</summary>
        Double OptimalValue { get; }
    }
}
