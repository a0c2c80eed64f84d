/*
 * Bundles a function with the MinValue and MaxValue bounds it should stay between. The constructor
 * sets all three, and nothing changes them afterwards.
 */
using System;

using Atomic.Libraries.Mathematics.Functions;

namespace Atomic.Libraries.Mathematics.Optimization {
    [Serializable]
    public class FunctionConstraint {
        public FunctionConstraint(Function function, double minValue, double maxValue) {
            Function = function;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public Function Function { get; private set; }

        public double MinValue { get; private set; }

        public double MaxValue { get; private set; }
    }
}
