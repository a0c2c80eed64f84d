/*
 * The README's example: a program that runs its work as PBS batch jobs through JobManager. With
 * --submit it queues one job for each of a few lattice constants of fcc aluminium; each job runs
 * VASP on that structure in its own output folder and returns the energy of the cell. Called with
 * no arguments (or --refresh, --terminate, --resubmit) it reports the jobs, and once they have all
 * ended it fits a Birch-Murnaghan equation of state to the energies and prints V0 and B0.
 */
using System;
using System.Collections.Generic;
using Atomic.Libraries.Jobs;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;
using Atomic.Thermodynamics.StateEquations;
using Atomic.Vasp;

namespace Atomic.Example
{
	/// <summary>
	/// Runs VASP on fcc aluminium at one lattice constant and returns the energy of the cell.
	/// </summary>
	[Serializable]
	public class EnergyJob : Job<double>
	{
		private double latticeConstant;

		public Structure Structure {
			get {
				return Structure.CreateFaceCenteredCubicStructure (latticeConstant, "Al", new SpaceVector (0, 0, 0));
			}
		}

		public override string Summary {
			get {
				return string.Format ("a = {0:f2}", latticeConstant);
			}
		}

		public EnergyJob (double latticeConstant)
		{
			this.latticeConstant = latticeConstant;
		}

		protected override double RunResult ()
		{
			VaspProblem problem = new VaspProblem ();
			problem.Structure = Structure;
			problem.WorkingDirectory = OutputDirectory;
			return problem.Run ().PotentialEnergy;
		}
	}

	public static class Program
	{
		public static void Main (string[] args)
		{
			JobManager manager = JobManager.ParseCommandLine (args, () => {
				List<Job> jobs = new List<Job> ();
				for (int i = 0; i < 7; i++) {
					jobs.Add (new EnergyJob (3.85 + 0.05 * i));
				}
				return jobs;
			});

			List<VolumeEnergyPoint> points = new List<VolumeEnergyPoint> ();
			foreach (EnergyJob job in manager.Jobs) {
				string outcome = "";
				if (job.State == JobState.Finished) {
					outcome = string.Format (": E = {0:f4} eV", job.Result);
					points.Add (new VolumeEnergyPoint (job.Structure.Volume, job.Result));
				} else if (job.State == JobState.Failed) {
					try {
						double energy = job.Result;
					} catch (Exception e) {
						Exception cause = e.InnerException ?? e;
						outcome = string.Format (": {0}: {1}", cause.GetType ().Name, cause.Message);
					}
				}
				Console.WriteLine ("{0} {1} {2} {3}{4}", job.Index, job.Id, job.Summary, job.State, outcome);
			}

			if (manager.PostProcessing && points.Count >= 4) {
				BirchMurnaghan4 fit = new BirchMurnaghan4 (points);
				Console.WriteLine ("V0 = {0:f3} A^3, B0 = {1:f1} GPa", fit.V0, fit.B0 * 160.21766);
			}
		}
	}
}
