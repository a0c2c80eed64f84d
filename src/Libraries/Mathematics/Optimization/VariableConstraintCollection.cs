/*
 * A list of variable bounds that can build a constraint from a variable and its range, or append
 * several ready-made constraints at once.
 */
using System.Collections.Generic;

using Atomic.Libraries.Mathematics.Functions;

namespace Atomic.Libraries.Mathematics.Optimization {
    public class VariableConstraintCollection : List<VariableConstraint> {
        public VariableConstraintCollection() : base() {
        }

        public void Add(Variable variable, double minValue, double maxValue) {
            Add(new VariableConstraint(variable, minValue, maxValue));
        }

        public void Add(params VariableConstraint[] constraints) {
            AddRange(constraints);
        }
    }
}
