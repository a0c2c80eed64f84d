/*
 * Describes an evaluation point as a set of variable assignments that can be enumerated, tested
 * for a variable, indexed by variable and counted.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace Atomic.Libraries.Mathematics.Functions
{
    /// <summary>
    /// Arbitrary evaluation point {x_i, y_i, z_i, ... } for function f(x_1, x_2, ..., x_N).
    /// </summary>
    public interface IPoint : IEnumerable<VariableAssignment>
    {
        /// <summary>
        /// Check whether the point contains a certain variable.
        /// </summary>
        /// <param name="variable">The variable for which we want to check for an assignment.</param>
        /// <returns>Whether the variable exists in the point.</returns>
        bool ContainsVariable(Variable variable);

        /// <summary>
        /// Get the value of the assignment of a variable in the point.
        /// </summary>
        /// <param name="variable">The variable for which we want to check for an assignment.</param>
        /// <returns>The assigned value.</returns>
        double this[Variable variable]
        {
            // Call ContainsVariable first; whether an unassigned variable returns a value or
            // throws is left to each implementation.
            get;
        }

        /// <summary>
        /// Number of variables defined within the point.
        /// </summary>
        Int32 Count
        {
            // Count is read-only; nothing in this contract sets or changes the assignments.
            get;
        }
    }
}
