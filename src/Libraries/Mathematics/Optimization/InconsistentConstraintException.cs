/*
 * An exception that carries a message and the constraint involved, both passed unchanged to the
 * base exception type.
 */
using System;

namespace Atomic.Libraries.Mathematics.Optimization {
    [Serializable]
    public class InconsistentConstraintException : ConstraintViolationException {
        public InconsistentConstraintException(string message, FunctionConstraint constraint) : base(message, constraint) {
        }
    }
}
