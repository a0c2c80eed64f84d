/*
 * Exposes GSL special functions to managed code by P/Invoke: the dilogarithm, complete Fermi–Dirac
 * integrals of fixed orders, an integer-order form and an incomplete order-zero form. Each call
 * goes straight to the native library resolved as gsl on first use, and a missing library raises
 * DllNotFoundException at that call.
 */
#region Using Directives

using System.Runtime.InteropServices;

#endregion

namespace Atomic.Libraries.Mathematics
{
    public static class Gsl
    {
        [DllImport("gsl")]
        public static extern double gsl_sf_dilog(double x);

        [DllImport("gsl")]
        public static extern double gsl_sf_fermi_dirac_m1(double x);

        [DllImport("gsl")]
        public static extern double gsl_sf_fermi_dirac_0(double x);

        [DllImport("gsl")]
        public static extern double gsl_sf_fermi_dirac_1(double x);

        [DllImport("gsl")]
        public static extern double gsl_sf_fermi_dirac_2(double x);

        /// <summary>
        /// j selects the integer order of the integral.
        /// </summary>
        [DllImport("gsl")]
        public static extern double gsl_sf_fermi_dirac_int(int j, double x);

        [DllImport("gsl")]
        public static extern double gsl_sf_fermi_dirac_mhalf(double x);

        [DllImport("gsl")]
        public static extern double gsl_sf_fermi_dirac_half(double x);

        [DllImport("gsl")]
        public static extern double gsl_sf_fermi_dirac_3half(double x);

        /// <summary>
        /// b is the lower limit of the incomplete integral.
        /// </summary>
        [DllImport("gsl")]
        public static extern double gsl_sf_fermi_dirac_inc_0(double x, double b);
    }
}
