/*
 * Defines a unit of work that is queued on PBS through qsub and later run by the same program,
 * which is called again with --start and the job's index. Submit binds a job to a JobManager once,
 * and its position in the manager's job list names its output files. Its id, state and times live
 * in the manager's shared status entries, and every change is saved at once. Start runs the job
 * inside the batch process and stores its result or exception in a per-index result file.
 * Terminate and Refresh reconcile the job with qdel and qstat, and Resubmit resets the job and
 * every job downstream of it before queuing them again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Atomic.Libraries.Jobs
{
	[Serializable]
	public abstract class Job
	{
		/// <summary>
		/// Outcome written to the result file: a null InnerException means the work completed, and
		/// a non-null one is the exception it threw.
		/// </summary>
		[Serializable]
		protected class JobBaseResult
		{
			private Exception innerException;

			public Exception InnerException {
				get {
					return innerException;
				}
			}

			public JobBaseResult()
				: this(null)
			{
			}

			public JobBaseResult(Exception innerException)
			{
				this.innerException = innerException;
			}
		}

		/// <summary>
		/// Fixed at construction; PbsSubmit reads the virtual Resources property rather than this
		/// field, so subclasses can compute resources at submit time.
		/// </summary>
		private JobResources resources;

		private ReadOnlyList<Job> dependencies;

		private JobManager manager;

		/// <summary>
		/// Position of this job in manager.Jobs, set by Submit; it names the output directory,
		/// console file and result file, and is passed back as the --start argument.
		/// </summary>
		private int index = -1;

		/// <summary>
		/// Not serialized with the manager, so after a reload the outcome is read back from
		/// ResultFile by LoadResult on first access.
		/// </summary>
		[NonSerialized]
		private JobBaseResult innerResult;

		public virtual string Summary {
			get {
				return GetType ().Name;
			}
		}

		public virtual JobResources Resources {
			get {
				return resources;
			}
		}

		public ReadOnlyList<Job> Dependencies {
			get {
				return dependencies;
			}
		}

		/// <summary>
		/// Stays -1 until the job is submitted, even though the field is assigned during Submit.
		/// </summary>
		public int Index {
			get {
				if (manager == null) {
					return -1;
				}
				return index;
			}
		}

		public string Id {
			get {
				if (manager == null) {
					return null;
				}
				// The entry holds the queue id that qsub printed when the job was submitted.
				return manager.Status.Entries [this].Id;
			}
		}

		public JobState State {
			get {
				if (manager == null) {
					// A job that has not been submitted reports Waiting.
					return JobState.Waiting;
				} else {
					return manager.Status.Entries [this].State;
				}
			}
		}

		public DateTime? StartTime {
			get {
				if (manager == null) {
					return null;
				} else {
					return manager.Status.Entries [this].StartTime;
				}
			}
		}

		public DateTime? EndTime {
			get {
				if (manager == null) {
					return null;
				} else {
					return manager.Status.Entries [this].EndTime;
				}
			}
		}

		/// <summary>
		/// Null until both times are known; for example, a start of 10:00:00 and an end of 10:02:30
		/// give 00:02:30.
		/// </summary>
		public TimeSpan? RunningTime {
			get {
				if (!EndTime.HasValue || !StartTime.HasValue) {
					return null;
				} else {
					return EndTime.Value.Subtract (StartTime.Value);
				}
			}
		}

		public JobManager Manager {
			get {
				return manager;
			}
		}

		/// <summary>
		/// Throws through LoadResult while the job is still Waiting or Running.
		/// </summary>
		public Exception InnerException {
			get {
				LoadResult ();
				return innerResult.InnerException;
			}
		}

		protected JobBaseResult InnerResult {
			get {
				LoadResult ();
				return innerResult;
			}
		}

		public DirectoryInfo OutputDirectory {
			get {
				if (manager == null) {
					return null;
				}
				// For example, index 3 gives a subdirectory named 3 in the manager's output
				// directory; Purge deletes it.
				return manager.OutputDirectory.AddDirectory (index.ToString ());
			}
		}

		public FileInfo ConsoleOutputFile {
			get {
				if (manager == null) {
					return null;
				}
				// The file qsub is told to write the job's joined stdout and stderr to, for
				// example job.output.3.
				return manager.OutputDirectory.AddFile ("job.output." + index.ToString ());
			}
		}

		public FileInfo ResultFile {
			get {
				if (manager == null) {
					return null;
				}
				return manager.OutputDirectory.AddFile ("job.result." + index.ToString ());
			}
		}

		public Job (params Job[] dependencies)
			: this ((IEnumerable<Job>)dependencies)
		{
		}

		/// <summary>
		/// Default resources: one node, one processor per node and no walltime.
		/// </summary>
		public Job (IEnumerable<Job> dependencies)
			: this (new JobResources (), dependencies)
		{
		}

		public Job (JobResources resources, params Job[] dependencies)
			: this (resources, (IEnumerable<Job>)dependencies)
		{
		}

		/// <summary>
		/// Dependencies must appear earlier in the manager's job list; JobManager checks this when
		/// it is constructed.
		/// </summary>
		public Job (JobResources resources, IEnumerable<Job> dependencies)
		{
			this.resources = resources;
			this.dependencies = new ReadOnlyList<Job> (dependencies);
		}

		/// <summary>
		/// No exception from Run escapes: both outcomes become a result object, and the return
		/// value decides whether Start records Finished or Failed.
		/// </summary>
		protected virtual bool TryRun (out JobBaseResult result)
		{
			try {
				Run ();
				result = new JobBaseResult ();
				return true;
			} catch (Exception e) {
				result = new JobBaseResult (e);
				return false;
			}
		}

		protected abstract void Run ();

		/// <summary>
		/// The job must already be in manager.Jobs, because its position there becomes its index; a
		/// second call throws.
		/// </summary>
		public void Submit (JobManager manager)
		{
			if (this.manager != null) {
				throw new Exception ("Already submitted.");
			}
			this.manager = manager;
			this.index = manager.Jobs.IndexOf (this);
			if (index == -1) {
				throw new Exception ("Unknown job manager.");
			}
			// The id is added to the rollback list only after qsub has succeeded, so a later
			// failure in JobManager deletes only jobs that actually reached the queue.
			Submit ();
			manager.AddRollback (Id);
		}

		/// <summary>
		/// Shared by first submission and Resubmit: queues the job, resets its entry to Waiting
		/// with no times, and writes the status file.
		/// </summary>
		private void Submit ()
		{
			string id = PbsSubmit ();
			manager.Status.Entries [this].Id = id;
			manager.Status.Entries [this].State = JobState.Waiting;
			manager.Status.Entries [this].StartTime = null;
			manager.Status.Entries [this].EndTime = null;
			manager.Status.Entries [this].Save ();
		}

		public void Resubmit ()
		{
			Resubmit (false);
		}

		public void Resubmit (bool purge)
		{
			if (manager == null) {
				throw new Exception ("Job not submitted.");
			}
			// Only jobs in another state, such as Failed, go on to be queued again.
			if (State == JobState.Waiting || State == JobState.Running || State == JobState.Finished) {
				return;
			}
			// Refuses when any direct or indirect dependency is Failed.
			if (!CheckResubmitDependencies ()) {
				throw new Exception ("Job dependents on failed other jobs.");
			}
			// Collects every downstream job in one pass: jobs are ordered after their
			// dependencies, so a job that depends on this job or on one already collected is
			// collected too. For example, if 1 depends on 0 and 2 depends on 1, resubmitting 0
			// collects 1 and then 2.
			List<Job> jobs = new List<Job> ();
			foreach (Job job in manager.Jobs) {
				bool found = false;
				if (job.Dependencies.Contains (this)) {
					found = true;
				}
				foreach (Job otherJob in jobs) {
					if (job.Dependencies.Contains (otherJob)) {
						found = true;
					}
				}
				if (found) {
					// A downstream job still queued or running would remain tied to the old run,
					// so the caller has to terminate it first.
					if (job.State == JobState.Waiting || job.State == JobState.Running) {
						throw new Exception ("A job depending on this job is already waiting or running. Terminate before resubmitting.");
					}
					Console.WriteLine ("INCLUDING: {0}", job.Index);
					jobs.Add (job);
				}
			}
			// Clearing the cache first makes SaveResult delete the old result file, so the
			// previous outcome cannot be read.
			innerResult = null;
			SaveResult ();
			foreach (Job job in jobs) {
				Console.WriteLine ("RESETTING: {0}", job.Index);
				// Marking downstream jobs Failed keeps the later Resubmit calls on them from
				// returning early on Finished.
				manager.Status.Entries [job].State = JobState.Failed;
				manager.Status.Entries [job].EndTime = DateTime.UtcNow;
				manager.Status.Entries [job].Save ();
			}
			if (purge) {
				Purge ();
			}
			// Removes the previous run's console output before a new run writes to the same file.
			ConsoleOutputFile.Delete ();
			Submit ();
			// Downstream jobs whose dependencies are still Failed are skipped here. They are
			// reached when that Failed dependency is resubmitted in turn and collects them as its
			// own downstream jobs. In the 0, 1, 2 example, 2 is skipped here and resubmitted from
			// 1's call.
			foreach (Job job in jobs) {
				if (job.CheckResubmitDependencies ()) {
					job.Resubmit ();
				}
			}
		}

		/// <summary>
		/// Walks the dependency tree recursively and returns false at the first Failed dependency;
		/// a dependency shared by several jobs is visited once per path.
		/// </summary>
		private bool CheckResubmitDependencies ()
		{
			Console.WriteLine ("CHECKING: {0}", index);
			foreach (Job dependency in dependencies) {
				if (dependency.State == JobState.Failed) {
					Console.WriteLine (dependency.State);
					Console.WriteLine ("CHECKING FAILED: {0}", dependency.index);
					return false;
				} else if (!dependency.CheckResubmitDependencies ()) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs the job in the current process, which is normally the batch process started by the
		/// --start line that PbsSubmit writes.
		/// </summary>
		public void Start ()
		{
			if (manager == null) {
				throw new Exception ("Job not submitted.");
			}
			if (State == JobState.Running) {
				return;
			}
			// Running and the start time are saved before the work begins, so other processes
			// reading the status file see the job as started.
			manager.Status.Entries [this].State = JobState.Running;
			manager.Status.Entries [this].StartTime = DateTime.UtcNow;
			manager.Status.Entries [this].Save ();
			JobState state;
			if (TryRun (out innerResult)) {
				state = JobState.Finished;
			} else {
				state = JobState.Failed;
			}
			// If saving the result throws, finally still records Failed with an end time before
			// the exception propagates.
			try {
				SaveResult ();
			} catch {
				state = JobState.Failed;
				throw;
			} finally {
				manager.Status.Entries [this].State = state;
				manager.Status.Entries [this].EndTime = DateTime.UtcNow;
				manager.Status.Entries [this].Save ();
			}
		}

		/// <summary>
		/// Only Waiting or Running jobs are deleted; a qdel error throws before the state is
		/// changed.
		/// </summary>
		public void Terminate ()
		{
			if (manager == null) {
				return;
			}
			if (State == JobState.Finished || State == JobState.Failed) {
				return;
			}
			PbsDelete ();
			manager.Status.Entries [this].State = JobState.Failed;
			manager.Status.Entries [this].EndTime = DateTime.UtcNow;
			manager.Status.Entries [this].Save ();
		}

		/// <summary>
		/// Finished and Failed jobs are not queried, because Start has already recorded their
		/// outcome.
		/// </summary>
		public void Refresh ()
		{
			if (manager == null) {
				return;
			}
			if (State == JobState.Finished || State == JobState.Failed) {
				return;
			}
			// A nonzero qstat exit for a job still Waiting or Running marks it Failed, with the
			// current time as its end time.
			if (!PbsStatus ()) {
				manager.Status.Entries [this].State = JobState.Failed;
				manager.Status.Entries [this].EndTime = DateTime.UtcNow;
				manager.Status.Entries [this].Save ();
			}
		}

		public void Purge ()
		{
			if (manager == null) {
				return;
			}
			if (OutputDirectory.Exists) {
				OutputDirectory.Delete (true);
			}
		}

		/// <summary>
		/// Writes the result twice, compressed and as a plain copy with the _uncompressed suffix,
		/// while holding the result lock. A null result deletes both files instead.
		/// </summary>
		private void SaveResult ()
		{
			using (AcquireLock ()) {
				if (innerResult != null) {
					Serializer.SerializeCompressed (ResultFile, innerResult);
					Serializer.Serialize (new FileInfo (ResultFile.FullName + "_uncompressed"), innerResult);
				} else {
					ResultFile.Delete ();
					new FileInfo (ResultFile.FullName + "_uncompressed").Delete ();
				}
			}
		}

		/// <summary>
		/// Returns the cached result if there is one. Otherwise the job must have left Waiting and
		/// Running, and the method reads the compressed file, falling back to the uncompressed copy
		/// if that read throws. A Failed job with no result file has no recorded exception.
		/// </summary>
		private void LoadResult ()
		{
			if (innerResult != null) {
				return;
			}
			if (State == JobState.Waiting || State == JobState.Running) {
				throw new Exception ("Job hasn't finished.");
			}
			using (AcquireLock ()) {
				if (State == JobState.Failed && !ResultFile.Exists) {
					innerResult = new JobBaseResult ();
					return;
				}
				try {
					innerResult = (JobBaseResult)Serializer.DeserializeCompressed (ResultFile);
				} catch {
					Console.WriteLine ("FIXME: _uncompressed");
					innerResult = (JobBaseResult)Serializer.Deserialize (new FileInfo (ResultFile.FullName + "_uncompressed"));
				}
			}
		}

		private FileLock AcquireLock ()
		{
			return FileLock.Acquire (ResultFile.AddFileExtension (".lock"));
		}

		/// <summary>
		/// Turns a stored outcome into an exception for callers of results: a recorded exception is
		/// wrapped in JobException, and a Failed state with no recorded exception gets a generic
		/// JobException.
		/// </summary>
		protected void HandleException ()
		{
			LoadResult ();
			if (innerResult.InnerException != null) {
				throw new JobException (this, innerResult.InnerException);
			} else if (State == JobState.Failed) {
				throw new JobException (this, "Job failed for unspecified reasons.");
			}
		}

		/// <summary>
		/// Pipes a generated bash script into qsub's standard input and returns the id qsub prints.
		/// The script joins stdout and stderr into ConsoleOutputFile, names the job manager.index,
		/// requests nodes, processors per node and walltime, and reruns the entry assembly under
		/// mono with --start and this index from the submission directory.
		/// </summary>
		private string PbsSubmit ()
		{
			using Process process = new Process ();
			process.StartInfo.FileName = "qsub";
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardInput = true;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardError = true;
			process.Start ();
			process.StandardInput.WriteLine ("#!/bin/bash");
			process.StandardInput.WriteLine ("#PBS -o {0}", ConsoleOutputFile.FullName);
			process.StandardInput.WriteLine ("#PBS -j oe");
			if (manager.Name != null) {
				process.StandardInput.WriteLine ("#PBS -N {0}.{1}", manager.Name, index);
			}
			JobResources resources = Resources;
			if (resources.ProcessorsPerNode == 1) {
				process.StandardInput.WriteLine ("#PBS -l nodes={0}", resources.Nodes);
			} else {
				process.StandardInput.WriteLine ("#PBS -l nodes={0}:ppn={1}", resources.Nodes, resources.ProcessorsPerNode);
			}
			if (resources.Time.HasValue) {
				// Days are folded into hours; for example, 1 day, 2 hours and 5 minutes give
				// walltime=26:05:00.
				process.StandardInput.WriteLine ("#PBS -l walltime={0}:{1:d2}:{2:d2}", resources.Time.Value.Hours + 24 * resources.Time.Value.Days, resources.Time.Value.Minutes, resources.Time.Value.Seconds);
			}
			if (dependencies.Count > 0) {
				List<string> idList = new List<string> ();
				foreach (Job dependency in dependencies) {
					// Only dependencies still Waiting or Running become queue dependencies; for
					// example, ids A and B give depend=afterany:A:B, and a job whose dependencies
					// have all ended gets no depend line.
					if (dependency.State == JobState.Waiting || dependency.State == JobState.Running) {
						idList.Add (dependency.Id);
					}
				}
				if (idList.Count > 0) {
					process.StandardInput.WriteLine ("#PBS -W depend=afterany:{0}", string.Join (":", idList));
				}
			}
			process.StandardInput.WriteLine ();
			process.StandardInput.WriteLine ("cd $PBS_O_WORKDIR");
			process.StandardInput.WriteLine ("mono {0} --start {1}", Assembly.GetEntryAssembly ().Location, index);
			// Closing standard input marks the end of the script for qsub before the process waits
			// for it to exit.
			process.StandardInput.Close ();
			process.WaitForExit ();
			if (process.ExitCode != 0) {
				throw new Exception (string.Format ("Couldn't submit job. Error message: {0}", process.StandardError.ReadToEnd ().Trim ()));
			}
			string id = process.StandardOutput.ReadToEnd ().Trim ();
			// The output must be a single line, because it is stored verbatim as the job's id.
			if (id.Contains ("\n") || id.Contains ("\r")) {
				throw new Exception ("Invalid PBS id.");
			}
			return id;
		}

		private void PbsDelete ()
		{
			PbsDelete (Id, false);
		}

		/// <summary>
		/// JobManager's rollback also calls this with ignoreError true, so one failed qdel does not
		/// stop the remaining deletions.
		/// </summary>
		internal static void PbsDelete (string id, bool ignoreError)
		{
			using Process process = new Process ();
			process.StartInfo.FileName = "qdel";
			process.StartInfo.Arguments = string.Format ("{0}", id);
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardError = true;
			process.Start ();
			process.WaitForExit ();
			if (process.ExitCode != 0 && !ignoreError) {
				throw new Exception (string.Format ("Couldn't delete job. Error message: {0}", process.StandardError.ReadToEnd ().Trim ()));
			}
		}

		/// <summary>
		/// Only the qstat exit code is used, and its output is discarded.
		/// </summary>
		private bool PbsStatus ()
		{
			using Process process = new Process ();
			process.StartInfo.FileName = "qstat";
			process.StartInfo.Arguments = string.Format ("{0}", Id);
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardError = true;
			process.Start ();
			process.WaitForExit ();
			if (process.ExitCode != 0) {
				return false;
			} else {
				return true;
			}
		}
	}
}
