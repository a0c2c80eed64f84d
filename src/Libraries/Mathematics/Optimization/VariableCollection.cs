/*
 * A list of variables whose Add overload appends any number of them in one call, keeping the order
 * given.
 */
using System.Collections.Generic;

using Atomic.Libraries.Mathematics.Functions;

namespace Atomic.Libraries.Mathematics.Optimization {
    public class VariableCollection : List<Variable> {
        public VariableCollection() : base() {
        }

        public void Add(params Variable[] variables) {
            AddRange(variables);
        }
    }
}
