#region Using Directives

using System;

#endregion

namespace Atomic.Libraries.Jobs
{
    /// <summary>
    /// Decribes the execution status of a job.
    /// </summary>
    [Serializable]
    public enum JobState
    {
        /// <summary>The job is waiting to run.</summary>
        Waiting,
        /// <summary>The job is currently running.</summary>
        Running,
        /// <summary>The job completed succesfully.</summary>
        Finished,
        /// <summary>The job failed during execution.</summary>
        Failed,
    }
}
