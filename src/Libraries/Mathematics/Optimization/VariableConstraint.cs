/*
 * A bound on a single variable. The variable is passed to the base as its Function, so Function
 * and Variable hold the same object.
 */
using System;

using Atomic.Libraries.Mathematics.Functions;

namespace Atomic.Libraries.Mathematics.Optimization {
    [Serializable]
    public class VariableConstraint : FunctionConstraint {
        public VariableConstraint(Variable variable, double minValue, double maxValue) : base(variable, minValue, maxValue) {
            Variable = variable;
        }

        public Variable Variable { get; private set; }
    }
}
