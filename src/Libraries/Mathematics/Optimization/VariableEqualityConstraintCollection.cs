/*
 * A list of equality constraints, each fixing a variable to one value. Add builds one from a
 * variable and a value, or appends several at once.
 */
using System.Collections.Generic;

using Atomic.Libraries.Mathematics.Functions;

namespace Atomic.Libraries.Mathematics.Optimization {
    public class VariableEqualityConstraintCollection : List<VariableEqualityConstraint> {
        public VariableEqualityConstraintCollection() : base() {
        }

        public void Add(Variable variable, double value) {
            Add(new VariableEqualityConstraint(variable, value));
        }

        public void Add(params VariableEqualityConstraint[] constraints) {
            AddRange(constraints);
        }
    }
}
