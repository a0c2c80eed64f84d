#region Using Directives


#endregion

namespace Atomic.Libraries.Jobs
{
    /// <summary>
    /// 
    /// </summary>
    public class JobMemoryResourceRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JobMemoryResourceRequest"/> class.
        /// </summary>
        /// <param name="gigabytesPerProcess">The gigabytes per process.</param>
        public JobMemoryResourceRequest(double gigabytesPerProcess)
        {
        }
    }
}
