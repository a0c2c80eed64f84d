/*
 * Holds one job's queue id, start and end times and state. Only the owning JobStatus and the
 * summary are serialized, so after a load the other fields are filled when JobStatus reads the
 * status file. Save hands the entry to its JobStatus, which rewrites the whole file.
 */
using System;

namespace Atomic.Libraries.Jobs
{
	[Serializable]
	internal sealed class JobStatusEntry
	{
		private JobStatus status;

		private string summary;

		[NonSerialized]
		private string id;

		[NonSerialized]
		private DateTime? startTime;

		[NonSerialized]
		private DateTime? endTime;

		[NonSerialized]
		private JobState state;

		public string Id {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public DateTime? StartTime {
			get {
				return startTime;
			}
			set {
				startTime = value;
			}
		}

		public DateTime? EndTime {
			get {
				return endTime;
			}
			set {
				endTime = value;
			}
		}

		public JobState State {
			get {
				return state;
			}
			set {
				state = value;
			}
		}

		public string Summary {
			get {
				return summary;
			}
		}

		public JobStatusEntry (JobStatus status, string summary)
		{
			this.status = status;
			this.summary = summary;
			id = null;
			state = JobState.Waiting;
		}

		public void Save ()
		{
			status.Save (this);
		}
	}
}
