/*
 * Names the index numbering conventions used when passing arrays to Ipopt.
 */
#region Using directives

using System.Security;

#endregion

namespace Atomic.Libraries.Mathematics.Optimization.Ipopt.Veltetro
{
    /// <summary>
    /// C counts indices from zero; Fortran counts them from one.
    /// </summary>
    public enum IpoptIndexStyle { C, Fortran }
}
