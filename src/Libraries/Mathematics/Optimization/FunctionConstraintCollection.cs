/*
 * A list of function constraints with shortcuts that either build a constraint from its parts or
 * append several constraints at once.
 */
using System.Collections.Generic;

using Atomic.Libraries.Mathematics.Functions;

namespace Atomic.Libraries.Mathematics.Optimization {
    public class FunctionConstraintCollection : List<FunctionConstraint> {
        public FunctionConstraintCollection() : base() {
        }

        public void Add(Function function, double minValue, double maxValue) {
            Add(new FunctionConstraint(function, minValue, maxValue));
        }

        /// <summary>
        /// Calling this with no arguments adds nothing.
        /// </summary>
        public void Add(params FunctionConstraint[] constraints) {
            AddRange(constraints);
        }
    }
}
