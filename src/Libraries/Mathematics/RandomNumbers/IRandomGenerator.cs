#region Using directives

#endregion

namespace Atomic.Libraries.Mathematics.RandomNumbers
{
    /// <summary>
    /// Provides generation of uniformly distributed random numbers.
    /// </summary>
    public interface IRandomGenerator
    {
        /// <summary>
        /// Returns a uniformly distributed random number in the half-open range <c>[0, 1)</c>.
        /// </summary>
        double NextDouble();
    }
}
