#region Using Directives

using System;

#endregion

namespace Atomic.Libraries.Mathematics.Functions
{
    /// <summary>
    /// Basic interface::: Core/Mathematics/Functions/Terminal/Variable.
    /// </summary>
    public interface IVariable : IFunction
    {
        /// <summary>
        /// The identifier string of the variable, uniquely identifying the instance for comparison purposes.
        /// </summary>
        String Name { get; }
    }
}
