#region Using directives

#endregion

namespace Atomic.Libraries.Mathematics.RandomNumbers
{
    /// <summary>
    /// Provides generation of normally distributed random numbers.
    /// </summary>
    public interface IGaussianGenerator
    {
        /// <summary>
        /// Returns a normally distributed random sample for a mean <c>0</c> and standard deviation <c>1</c>.
        /// </summary>
        double NextSample();
    }
}
