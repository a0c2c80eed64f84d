/*
 * Declares delegate shapes for IPOPT callbacks in two families. The managed forms use bool and
 * plain arrays, and the Cdecl forms match the native C interface with IpoptBoolType booleans and a
 * user-data pointer. In the native forms, x, g and gradient arrays take their length from n or m,
 * while Jacobian and Hessian callbacks receive raw pointers.
 */
namespace Atomic.Libraries.Mathematics.Optimization.Ipopt.Veltetro
{
    using System;
    using System.Runtime.InteropServices;

    #region Delegate Variations

    /// <summary>
    /// Returning false reports that the evaluation failed at x.
    /// </summary>
    public delegate bool EvaluateObjectiveDelegate(int n, double[] x, bool new_x, out double obj_value);
    public delegate bool EvaluateObjectiveGradientDelegate(int n, double[] x, bool new_x, double[] grad_f);
    public delegate bool EvaluateConstraintsDelegate(int n, double[] x, bool new_x, int m, double[] g);
    public delegate bool EvaluateJacobianDelegate(int n, double[] x, bool new_x, int m, int nele_jac, int[] iRow, int[] jCol, double[] values);
    public delegate bool EvaluateHessianDelegate(int n, double[] x, bool new_x, double obj_factor, int m, double[] lambda, bool new_lambda, int nele_hess, int[] iRow, int[] jCol, double[] values);
    /// <summary>
    /// Returning false from the intermediate callback asks IPOPT to stop the run.
    /// </summary>
    public delegate bool IntermediateDelegate(IpoptAlgorithmMode alg_mod, int iter_count, double obj_value, double inf_pr, double inf_du, double mu, double d_norm, double regularization_size, double alpha_du, double alpha_pr, int ls_trials);

    /// <summary>
    /// A delegate instance handed to native code must stay referenced for as long as IPOPT may call
    /// it, or the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IpoptBoolType Eval_F_CB(int n, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, SizeConst = 0)] double[] x, IpoptBoolType new_x, out double obj_value, IntPtr p_user_data);
    /// <summary>
    /// SizeParamIndex 3 takes the length of g from m, while x takes its length from n.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IpoptBoolType Eval_G_CB(int n, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, SizeConst = 0)] double[] x, IpoptBoolType new_x, int m, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3, SizeConst = 0)] double[] g, IntPtr p_user_data);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IpoptBoolType Eval_Grad_F_CB(int n, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, SizeConst = 0)] double[] x, IpoptBoolType new_x, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, SizeConst = 0)] double[] grad_f, IntPtr p_user_data);
    /// <summary>
    /// IPOPT passes null values when it asks for the sparsity pattern and null row and column
    /// arrays when it asks for values, so raw pointers let a wrapper tell the two calls apart.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IpoptBoolType Eval_Jac_G_CB(int n, IntPtr p_x, IpoptBoolType new_x, int m, int nele_jac, IntPtr p_iRow, IntPtr p_jCol, IntPtr p_values, IntPtr p_user_data);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IpoptBoolType Eval_H_CB(int n, IntPtr p_x, IpoptBoolType new_x, double obj_factor, int m, IntPtr p_lambda, IpoptBoolType new_lambda, int nele_hess, IntPtr p_iRow, IntPtr p_jCol, IntPtr p_values, IntPtr p_user_data);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IpoptBoolType Intermediate_CB(IpoptAlgorithmMode alg_mod, int iter_count, double obj_value, double inf_pr, double inf_du, double mu, double d_norm, double regularization_size, double alpha_du, double alpha_pr, int ls_trials, IntPtr p_user_data);

    #endregion

    /// <summary>
    /// Mirrors IPOPT's integer booleans, 0 for false and 1 for true.
    /// </summary>
    public enum IpoptBoolType
    {
        False = 0,
        True = 1
    }
}
