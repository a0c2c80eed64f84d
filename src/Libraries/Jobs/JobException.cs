/*
 * Exception tied to the Job whose stored outcome was a failure, raised by Job.HandleException.
 */
using System;
using System.Runtime.Serialization;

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

		/// <summary>
		/// Reads the exception back from a job's result file, where a job that let a dependency's
		/// JobException through recorded it. The Job is not stored and reads back as null.
		/// </summary>
		protected JobException (SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
		}
	}
}
