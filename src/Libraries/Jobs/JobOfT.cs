/*
 * Adds a typed return value to Job. Subclasses implement RunResult; TryRun stores its value or
 * exception in a private JobResult, and Result loads that object, throwing a JobException for a
 * stored failure before casting.
 */
using System;
using System.Collections.Generic;

namespace Atomic.Libraries.Jobs
{
	[Serializable]
	public abstract class Job<T> : Job
	{
		[Serializable]
		private class JobResult : JobBaseResult
		{
			private T result;

			public T Result {
				get {
					return result;
				}
			}

			public JobResult (T result)
			{
				this.result = result;
			}

			public JobResult (Exception innerException)
				: base (innerException)
			{
			}
		}

		/// <summary>
		/// Throws JobException if the job recorded an exception or is Failed, and throws while the
		/// job is still Waiting or Running.
		/// </summary>
		public T Result {
			get {
				HandleException ();
				return ((JobResult)InnerResult).Result;
			}
		}

		public Job (params Job[] dependencies)
			: this ((IEnumerable<Job>)dependencies)
		{
		}

		public Job (IEnumerable<Job> dependencies)
			: base (dependencies)
		{
		}

		public Job (JobResources resources, params Job[] dependencies)
			: this (resources, (IEnumerable<Job>)dependencies)
		{
		}

		public Job (JobResources resources, IEnumerable<Job> dependencies)
			: base (resources, dependencies)
		{
		}

		/// <summary>
		/// Left empty because the override of TryRun never calls Run; the work happens in
		/// RunResult.
		/// </summary>
		protected override void Run ()
		{
		}

		protected override bool TryRun (out JobBaseResult result)
		{
			try {
				T innerResult = RunResult ();
				result = new JobResult (innerResult);
				return true;
			} catch (Exception e) {
				result = new JobResult (e);
				return false;
			}
		}

		protected abstract T RunResult ();
	}
}
