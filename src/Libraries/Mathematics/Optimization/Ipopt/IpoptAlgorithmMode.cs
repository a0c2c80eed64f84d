namespace Atomic.Libraries.Mathematics.Optimization.Ipopt
{
    /// <summary><para>Current algorithm mode for IPOPT optimization.</para></summary>
    public enum IpoptAlgorithmMode
    {
        /// <summary><para>Regular Mode.</para></summary>
        RegularMode = 0,

        /// <summary><para>Restoration Phase Mode.</para></summary>
        RestorationPhaseMode = 1
    }
}
