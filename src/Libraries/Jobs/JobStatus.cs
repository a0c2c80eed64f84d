/*
 * Keeps one entry per job and mirrors the entries in the fixed-width text file job.status: a
 * header line, then one line per job in manager order. The file is the shared record between the
 * submitting process and the batch processes. Each entry save first rereads every other job's
 * line, so changes written by other processes survive, and then rewrites the whole file, all under
 * a .lock file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Atomic.Libraries.Jobs
{
	[Serializable]
	internal sealed class JobStatus
	{
		private JobManager manager;

		private ReadOnlyDictionary<Job, JobStatusEntry> entries;

		/// <summary>
		/// True from construction until the first Save(), and entry saves are dropped while it is
		/// set; it is serialized after Save has cleared it, so loaded managers save entries
		/// normally.
		/// </summary>
		private bool initializing;

		public FileInfo StatusFile {
			get {
				return manager.OutputDirectory.AddFile ("job.status");
			}
		}

		public ReadOnlyDictionary<Job, JobStatusEntry> Entries {
			get {
				return entries;
			}
		}

		public JobStatus (JobManager manager)
		{
			Dictionary<Job, JobStatusEntry> entries = new Dictionary<Job, JobStatusEntry> ();
			foreach (Job job in manager.Jobs) {
				// Each job's Summary is read once, here, and stored in its entry.
				entries.Add (job, new JobStatusEntry (this, job.Summary));
			}
			this.manager = manager;
			this.entries = new ReadOnlyDictionary<Job, JobStatusEntry> (entries);
			initializing = true;
		}

		public void Refresh ()
		{
			using (AcquireLock ()) {
				RefreshUnlocked (null);
			}
		}

		/// <summary>
		/// Lines are matched to jobs by position rather than by the job column, so the file must
		/// have been written in the same job order. The entry passed as ignored keeps its in-memory
		/// values, because those are the ones being saved.
		/// </summary>
		private void RefreshUnlocked(JobStatusEntry ignored)
		{
			using (StreamReader sr = new StreamReader(StatusFile.FullName)) {
				// First line is the header.
				sr.ReadLine ();
				foreach (Job job in manager.Jobs) {
					string line = sr.ReadLine ();
					if (entries[job] != ignored) {
						Parse (entries[job], line);
					}
				}
			}
		}

		public void Save ()
		{
			initializing = false;
			using (AcquireLock ()) {
				SaveUnlocked ();
			}
		}

		public void Save (JobStatusEntry entry)
		{
			if (initializing) {
				return;
			}
			using (AcquireLock ()) {
				if (entry != null) {
					RefreshUnlocked (entry);
				}
				SaveUnlocked ();
			}
		}

		private void SaveUnlocked ()
		{
			using (StreamWriter sw = new StreamWriter(StatusFile.FullName)) {
				sw.WriteLine (Format ("Job", "Id", "Start", "End", "State", "Summary"));
				foreach (Job job in manager.Jobs) {
					sw.WriteLine (Format (job));
				}
			}
		}

		private FileLock AcquireLock ()
		{
			return FileLock.Acquire (StatusFile.AddFileExtension (".lock"));
		}

		/// <summary>
		/// The job column is the index followed by the dependency indexes; for example, job 3
		/// depending on 0 and 2 gives 3(0,2).
		/// </summary>
		private string Format (Job job)
		{
			JobStatusEntry entry = entries [job];
			string index = job.Index.ToString ();
			if (job.Dependencies.Count > 0) {
				List<string> indexes = new List<string>();
				foreach (Job dependency in job.Dependencies) {
					indexes.Add (dependency.Index.ToString());
				}
				index += string.Format ("({0})", string.Join (",", indexes));
			}
			return Format (index, entry.Id, FormatTime (entry.StartTime), FormatTime (entry.EndTime), entry.State.ToString (), Summary (entry));
		}

		private string Format (string job, string id, string start, string end, string status, string summary)
		{
			if (string.IsNullOrEmpty (id)) {
				id = "-";
			}
			return string.Format ("{0,-15} {1,-26} {2,-17} {3,-17} {4,-9} {5}", job, id, start, end, status, summary);
		}

		/// <summary>
		/// Each job stays on one line: \r is turned into \n first, so either line ending ends the
		/// kept part.
		/// </summary>
		private string Summary (JobStatusEntry entry)
		{
			string s = entry.Summary.Replace ("\r", "\n");
			if (s.Contains ("\n")) {
				s = s.Substring (0, s.IndexOf ('\n'));
			}
			return s;
		}

		/// <summary>
		/// Runs of spaces are collapsed to one before splitting, so fields 1 to 4 are the id,
		/// start, end and state; the job column and summary are not read back. The job column and
		/// the id must contain no spaces for these positions to hold.
		/// </summary>
		private void Parse (JobStatusEntry entry, string line)
		{
			try {
				if (line == null) {
					Console.WriteLine ("FIXME: line==null");
				}
				while (line.Contains ("  ")) {
					line = line.Replace ("  ", " ");
				}
				string[] parts = line.Split (' ');
				try {
					entry.Id = parts [1];
				} catch {
					Console.WriteLine ("FIXME: 1");
					throw;
				}
				try {
					entry.StartTime = ParseTime (parts [2]);
				} catch {
					Console.WriteLine ("FIXME: 2");
					throw;
				}
				try {
					entry.EndTime = ParseTime (parts [3]);
				} catch {
					Console.WriteLine ("FIXME: 3");
					throw;
				}
				try {
					entry.State = (JobState)Enum.Parse (typeof(JobState), parts [4]);
				} catch {
					Console.WriteLine ("FIXME: 4");
					throw;
				}
			} catch {
				Console.WriteLine ("FIXME:");
				Console.WriteLine (line);
				throw;
			}
		}

		private string FormatTime (DateTime? time)
		{
			if (time == null) {
				return "-";
			}
			// Compact timestamp with a literal T and Z and no separators; a dash stands for no
			// time, and ParseTime reverses both.
			return time.Value.ToString ("yyyyMMdd\\THHmmss\\Z", CultureInfo.InvariantCulture);
		}

		private DateTime? ParseTime (string s)
		{
			if (s == "-") {
				return null;
			}
			return DateTime.ParseExact (s, "yyyyMMdd\\THHmmss\\Z", CultureInfo.InvariantCulture);
		}
	}
}
