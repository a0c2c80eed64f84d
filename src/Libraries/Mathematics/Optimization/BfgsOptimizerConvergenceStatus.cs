/*
 * Values are fixed so an integer exit code can be cast straight to the enum; no member has value
 * 3, so casting 3 yields an unnamed value.
 */
#region Using Directives

using System;

#endregion

namespace Atomic.Libraries.Mathematics.Optimization
{
    /// <summary>Possible status codes deduced from descent exit state.</summary>
    [Serializable]
    public enum BfgsOptimizerConvergenceStatus
    {
        Unknown = 0,
        FunctionDecreaseLessThanEpsF = 1,
        StepLessThanEpsX = 2,
        GradientNormLessThanEpsG = 4,
        MaxIterationsExceeded = 5
    }
}
