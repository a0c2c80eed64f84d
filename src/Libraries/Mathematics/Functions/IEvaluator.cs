/*
 * Declares the evaluation contracts. IEvaluator computes a function's value and carries a generic
 * key-value store through Add and TryGetValue, and IPartialEvaluator reduces a function to another
 * Function. The keyed IEvaluator<TKey, TValue> gives read-only lookup, and IPointEvaluator pairs
 * that lookup with a point.
 */
#region Using Directives


#endregion

namespace Atomic.Libraries.Mathematics.Functions
{
    /// <summary>
    /// IEvaluator that also contains an evaluation point.
    /// </summary>
    public interface IPointEvaluator<TKey, TValue> : IEvaluator<TKey, TValue>
    {
        IPoint Point { get; }
    }

    /// <summary>
    /// Evaluator to partially evaluate functions and return another function.
    /// </summary>
    public interface IPartialEvaluator
    {
        /// <summary>
        /// Partially evaluate a function and get another function.
        /// </summary>
        /// <param name="function">The function to partially evaluate.</param>
        /// <returns>The partially evaluated expression.</returns>
        Function PartialValue(Function function);
        IPoint Point { get; }
    }

    /// <summary>
    /// IValueEvaluators to evaluate the value of any valid function f(x_1, x_2, ..., x_n).
    /// </summary>
    public interface IEvaluator
    {
        /// <summary>
        /// Value takes no point argument, so the point comes from the evaluator itself through
        /// Point.
        /// </summary>
        double Value(Function function);

        /// <summary>
        /// Add an entry to a dictionary.
        /// </summary>
        /// <param name="key">Key of the entry.</param>
        /// <param name="value">Value of the entry.</param>
        void Add<TKey, TValue>(TKey key, TValue value);
        
        /// <summary>
        /// Try to get an entry from a dictionary.
        /// </summary>
        /// <param name="key">Key of the entry.</param>
        /// <param name="value">Value of the entry.</param>
        /// <returns>Whether an entry exists with the given key.</returns>
        bool TryGetValue<TKey, TValue>(TKey key, out TValue value);

        IPoint Point { get; }
    }

    /// <summary>
    /// Keyed read-only access to evaluated values.
    /// </summary>
    public interface IEvaluator<TKey, TValue>
    {
        /// <summary>
        /// The indexer has no setter, so values enter only through the implementing class.
        /// </summary>
        TValue this[TKey key] { get; }
    }
}
