#region Using Directives

using System.Collections.Generic;

#endregion

namespace Atomic.Libraries.Mathematics.Functions
{
    /// <summary>
    /// Interface definition for dependencies of f(x) corresponding to their variables (independent or dependent).
    /// i.e. A variable has a dependency on itself, a constant has no dependencies, a combination will have a set of dependencies.
    /// </summary>
    /// <typeparam name="T">The type of the dependency.</typeparam>
    public interface IDependency<T>
    {
        /// <summary>
        /// Dependencies of the variable/function.
        /// </summary>
        IEnumerable<T> Dependencies { get; }
    }
}
