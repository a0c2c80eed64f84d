using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Atomic.Libraries;
using Atomic.Libraries.Jobs;
using Atomic.Vasp;
using Xunit;

namespace Atomic.Tests
{
	/// <summary>
	/// Runs the README's example program (copied beside the tests by the project reference) as a
	/// process, through the PBS and VASP stand-ins on PATH.
	/// </summary>
	public class JobTests
	{
		private static readonly string Example = Path.Combine (Path.GetDirectoryName (new Uri (typeof(JobTests).Assembly.CodeBase).LocalPath), "Example.exe");

		private static int Run (string fileName, string arguments, DirectoryInfo directory, string vaspScript, out string output)
		{
			Process process = new Process ();
			process.StartInfo.FileName = fileName;
			process.StartInfo.Arguments = arguments;
			process.StartInfo.WorkingDirectory = directory.FullName;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			if (vaspScript != null) {
				process.StartInfo.EnvironmentVariables ["VASP_SCRIPT"] = vaspScript;
			}
			process.Start ();
			output = process.StandardOutput.ReadToEnd ();
			process.WaitForExit ();
			return process.ExitCode;
		}

		private static string RunExample (DirectoryInfo directory, string vaspScript, string arguments)
		{
			string output;
			Assert.True (Run ("mono", Example + " " + arguments, directory, vaspScript, out output) == 0, output);
			return output;
		}

		/// <summary>
		/// The plain call's report once no job is waiting or running (within two minutes).
		/// </summary>
		private static string WaitForJobs (DirectoryInfo directory)
		{
			string output = null;
			for (int i = 0; i < 240; i++) {
				output = RunExample (directory, null, "");
				if (!Regex.IsMatch (output, "Waiting|Running")) {
					return output;
				}
				Thread.Sleep (500);
			}
			throw new TimeoutException (output);
		}

		[Fact]
		public void ExampleSubmitsReportsResubmitsAndTerminatesItsJobs ()
		{
			using (TempDirectory good = new TempDirectory ())
			using (TempDirectory bad = new TempDirectory ()) {
				RunExample (good.Directory, null, "--submit");
				// Every VASP run of the second job set fails, so every Run throws.
				RunExample (bad.Directory, "false", "--submit");

				string report = WaitForJobs (good.Directory);
				Assert.Equal (7, Regex.Matches (report, @"Finished: E = -?\d+\.\d+ eV").Count);
				Match fit = Regex.Match (report, @"V0 = (\d+\.\d+) A\^3, B0 = (\d+\.\d+) GPa");
				Assert.True (fit.Success, report);
				Assert.InRange (double.Parse (fit.Groups [1].Value), Math.Pow (3.85, 3) / 4, Math.Pow (4.15, 3) / 4);

				report = WaitForJobs (bad.Directory);
				Assert.Equal (7, Regex.Matches (report, @"Failed: VaspException: VASP execution failed\. Exit code: [1-9]").Count);
				Assert.DoesNotContain ("V0 =", report);

				// Queued again with a VASP run that never ends, job 0 is ended by --terminate, and
				// its earlier exception is gone with its earlier result.
				RunExample (bad.Directory, "sleep 600", "--resubmit 0 --purge");
				report = RunExample (bad.Directory, null, "--terminate");
				Match terminated = Regex.Match (report, @"^0 (\S+) a = 3\.85 Failed(.*)$", RegexOptions.Multiline);
				Assert.True (terminated.Success, report);
				Assert.DoesNotContain ("VaspException", terminated.Groups [2].Value);
				string status;
				for (int i = 0; i < 100 && Run ("qstat", terminated.Groups [1].Value, bad.Directory, null, out status) == 0; i++) {
					Thread.Sleep (100);
				}
				Assert.NotEqual (0, Run ("qstat", terminated.Groups [1].Value, bad.Directory, null, out status));
			}
		}

		/// <summary>
		/// A job that lets a failed dependency's JobException through records it in its result
		/// file, and its Result must read that back.
		/// </summary>
		[Fact]
		public void RecordedJobExceptionReadsBack ()
		{
			using (TempFile file = new TempFile ()) {
				Serializer.SerializeCompressed (file.File, new JobException (null, new VaspException (1)));
				JobException read = (JobException)Serializer.DeserializeCompressed (file.File);
				Assert.IsType<VaspException> (read.InnerException);
			}
		}
	}
}
