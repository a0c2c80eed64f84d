/*
 * Owns an ordered list of jobs, their shared status and the output directory, and persists itself
 * as a compressed job.manager file in that directory. Submit checks dependency order, queues every
 * job and serializes the manager. Load deserializes the manager, reattaches the output directory,
 * rereads the status file and works out whether all jobs have ended. ParseCommandLine maps program
 * arguments onto these operations, including the --start call that every queued script makes. Both
 * entry points hold a lock on a file derived from job.manager while they work.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Atomic.Libraries.Jobs
{
	[Serializable]
	public sealed class JobManager
	{
		private ReadOnlyList<Job> jobs;

		private string name;

		private JobStatus status;

		/// <summary>
		/// This field and the two below are not serialized: Deserialize reassigns the output
		/// directory, Load recomputes postProcessing, and rollback only holds ids queued during
		/// Submit.
		/// </summary>
		[NonSerialized]
		private bool postProcessing;

		[NonSerialized]
		private DirectoryInfo outputDirectory;

		[NonSerialized]
		private List<string> rollback;

		public ReadOnlyList<Job> Jobs {
			get {
				return jobs;
			}
		}

		public string Name {
			get {
				return name;
			}
		}

		/// <summary>
		/// True after Load when every job is Finished or Failed.
		/// </summary>
		public bool PostProcessing {
			get {
				return postProcessing;
			}
		}

		public DirectoryInfo OutputDirectory {
			get {
				return outputDirectory;
			}
		}

		public FileInfo ManagerFile {
			get {
				return BuildManagerFile (outputDirectory);
			}
		}

		internal JobStatus Status {
			get {
				return status;
			}
		}

		/// <summary>
		/// The status is created after the jobs are assigned, because JobStatus builds one entry
		/// per job from manager.Jobs.
		/// </summary>
		private JobManager (IEnumerable<Job> jobs, string name, DirectoryInfo outputDirectory)
		{
			this.jobs = new ReadOnlyList<Job> (jobs);
			this.name = name;
			this.outputDirectory = outputDirectory;
			status = new JobStatus (this);
			postProcessing = false;
			rollback = new List<string> ();
			CheckDependencies ();
		}

		public static JobManager Submit (IEnumerable<Job> jobs, string name)
		{
			return Submit (jobs, name, new DirectoryInfo (Directory.GetCurrentDirectory ()));
		}

		public static JobManager Submit (IEnumerable<Job> jobs, string name, DirectoryInfo outputDirectory)
		{
			using (AcquireLock (outputDirectory)) {
				// The constructor throws on a bad dependency order before anything is queued.
				JobManager manager = new JobManager (jobs, name, outputDirectory);
				manager.Submit ();
				manager.Serialize ();
				return manager;
			}
		}

		public static JobManager Load ()
		{
			return Load (new DirectoryInfo (Directory.GetCurrentDirectory ()));
		}

		public static JobManager Load (DirectoryInfo outputDirectory)
		{
			using (AcquireLock (outputDirectory)) {
				JobManager manager = Deserialize (outputDirectory);
				manager.Status.Refresh ();
				manager.CheckPostProcessing ();
				return manager;
			}
		}

		private static FileLock AcquireLock (DirectoryInfo outputDirectory)
		{
			return FileLock.Acquire (BuildManagerFile (outputDirectory).AddFileExtension (".lock"));
		}

		public static JobManager ParseCommandLine (string[] args, Func<IEnumerable<Job>> creator)
		{
			return ParseCommandLine (args, creator, new DirectoryInfo (Directory.GetCurrentDirectory ()));
		}

		public static JobManager ParseCommandLine (string[] args, Func<IEnumerable<Job>> creator, DirectoryInfo outputDirectory)
		{
			string name = null;
			// The name form is reduced to a plain --submit and the name is kept for the Submit
			// call below.
			if ((args.Length == 3 && args [0] == "--submit" && args [1] == "--name" && TryParseName (args [2], out name)) || (args.Length == 3 && args [2] == "--submit" && args [0] == "--name" && TryParseName (args [1], out name))) {
				args = new string[] { "--submit" };
			}
			bool purge = false;
			int jobIndex = -1;
			// For example, --purge --resubmit 4 becomes --resubmit 4 with purge set.
			if ((args.Length == 3 && args [0] == "--purge" && args [1] == "--resubmit" && int.TryParse (args [2], out jobIndex)) || (args.Length == 3 && args [2] == "--purge" && args [0] == "--resubmit" && int.TryParse (args [1], out jobIndex))) {
				purge = true;
				args = new string[] { "--resubmit", jobIndex.ToString () };
			}
			if (args.Length == 0) {
				return Load (outputDirectory);
			} else if (args.Length == 1 && args [0] == "--submit") {
				return Submit (creator (), name, outputDirectory);
			} else if (args.Length == 2 && args [0] == "--resubmit") {
				JobManager manager = Load (outputDirectory);
				manager.Jobs [int.Parse (args [1])].Resubmit (purge);
				return manager;
			} else if (args.Length == 1 && args [0] == "--terminate") {
				JobManager manager = Load (outputDirectory);
				manager.Terminate ();
				return manager;
			} else if (args.Length == 2 && args [0] == "--terminate") {
				JobManager manager = Load (outputDirectory);
				manager.Jobs [int.Parse (args [1])].Terminate ();
				return manager;
			} else if (args.Length == 1 && args [0] == "--refresh") {
				JobManager manager = Load (outputDirectory);
				manager.Refresh ();
				return manager;
			} else if (args.Length == 2 && args [0] == "--start") {
				JobManager manager = Load (outputDirectory);
				manager.Jobs [int.Parse (args [1])].Start ();
				return manager;
			}
			throw new NotSupportedException ("Command line argument not supported.");
		}

		/// <summary>
		/// For jobs [A, B] where A depends on B, B's index 1 is greater than 0, so this throws; a
		/// dependency missing from the list gives -1 and throws as well.
		/// </summary>
		private void CheckDependencies ()
		{
			for (int i = 0; i < jobs.Count; i++) {
				foreach (Job dependency in jobs[i].Dependencies) {
					int index = jobs.IndexOf (dependency);
					if (index == -1 || index > i) {
						throw new Exception ("Invalid job dependency. Job dependencies must be ordered before jobs depending on them.");
					}
				}
			}
		}

		private void CheckPostProcessing ()
		{
			postProcessing = true;
			foreach (Job job in jobs) {
				if (job.State != JobState.Finished && job.State != JobState.Failed) {
					postProcessing = false;
				}
			}
		}

		/// <summary>
		/// Accepts every string as a name, unchanged.
		/// </summary>
		private static bool TryParseName (string s, out string name)
		{
			name = s;
			return true;
		}

		private void Serialize ()
		{
			// Saving the status first also ends its initializing phase, so entry saves made by
			// later processes are written.
			status.Save ();
			Serializer.SerializeCompressed (ManagerFile, this);
		}

		private static JobManager Deserialize (DirectoryInfo outputDirectory)
		{
			JobManager manager = (JobManager)Serializer.DeserializeCompressed (BuildManagerFile (outputDirectory));
			manager.outputDirectory = outputDirectory;
			return manager;
		}

		/// <summary>
		/// If any job fails to submit, every id already queued in this call is deleted with qdel,
		/// ignoring qdel errors, and the original exception is rethrown.
		/// </summary>
		private void Submit ()
		{
			try {
				foreach (Job job in jobs) {
					job.Submit (this);
				}
			} catch {
				foreach (string id in rollback) {
					Job.PbsDelete (id, true);
				}
				throw;
			}
		}

		public void Terminate ()
		{
			foreach (Job job in jobs) {
				job.Terminate ();
			}
		}

		public void Refresh ()
		{
			foreach (Job job in jobs) {
				job.Refresh ();
			}
		}

		private static FileInfo BuildManagerFile (DirectoryInfo outputDirectory)
		{
			return outputDirectory.AddFile ("job.manager");
		}

		internal void AddRollback (string id)
		{
			rollback.Add (id);
		}
	}
}
