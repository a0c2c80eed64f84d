/*
 * Base for optimizers that were prepared from an Optimizer. Subclasses implement Run from a
 * starting point, and the overload here builds that point from variable assignments.
 */
using System;

using Atomic.Libraries.Mathematics.Functions;

namespace Atomic.Libraries.Mathematics.Optimization {
    [Serializable]
    public abstract class PreparedOptimizer : IOptimizer {
        protected PreparedOptimizer(Optimizer optimizer) {
            Optimizer = optimizer;
        }

        public Optimizer Optimizer { get; private set; }

        public abstract IOptimizerResult Run(IPoint initialPoint);

        public IOptimizerResult Run(params VariableAssignment[] initialAssignments) {
            return Run(new Point(initialAssignments));
        }
    }
}
