/*
 * Exception tied to the Job whose stored outcome was a failure, raised by Job.HandleException.
 */
using System;

namespace Atomic.Libraries.Jobs
{
	[Serializable]
	public class JobException : Exception
	{
		public Job Job {
			get;
			private set;
		}

		public JobException (Job job, Exception innerException)
			: base ("Exception was thrown while running the job.", innerException)
		{
			Job = job;
		}

		public JobException (Job job, string message)
			: base (message)
		{
			Job = job;
		}
	}
}
