#region Using Directives


#endregion

namespace Atomic.Libraries.Mathematics.Functions
{
    /// <summary>
    /// Basic interface for all functions.
    /// </summary>
    public interface IFunction : IDependency<IFunction>
    {
        /// <summary>
        /// To check the evaluator for past values if they exist, otherwise calculate and store in evaluator map.
        /// </summary>
        /// <param name="evaluator">Evaluator of the expression.</param>
        /// <returns>Calculated value of the expression.</returns>
        double Value(IValueEvaluator evaluator);
    }
}
