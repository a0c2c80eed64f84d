/*
 * A plain exception type for optimizer failures, with the two usual message constructors.
 */
using System;

namespace Atomic.Libraries.Mathematics.Optimization {
    [Serializable]
    public class OptimizerException : Exception {
        public OptimizerException() : base() {
        }

        public OptimizerException(string message) : base(message) {
        }
    }
}
