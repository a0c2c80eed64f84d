using System;
using System.Globalization;
using System.IO;

namespace Atomic.Vasp.Options
{
	/// <summary>
	/// Specifies gaussian smearing.
	/// </summary>
	[Serializable]
	public class GaussianSmearing : VaspOption
	{
		#region Constructors

		/// <summary>
		/// Creates a gaussian smearing option.
		/// </summary>
		public GaussianSmearing()
			: this(null)
		{
		}
		
		/// <summary>
		/// Creates a gaussian smearing option.
		/// </summary>
		public GaussianSmearing(double? sigma)
		{
			if (sigma != null && sigma <= 0)
				throw new ArgumentException();
			
			Sigma = sigma;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Writes the option to the given INCAR file.
		/// </summary>
		public override void Write(VaspIncar incar, DirectoryInfo directory)
		{
			incar.Add("ISMEAR", "0", "Gaussian smearing");
			if (Sigma != null)
				incar.Add("SIGMA", Sigma.Value.ToString(CultureInfo.InvariantCulture));
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the sigma value of the smearing.
		/// </summary>
		public double? Sigma { get; private set; }

		#endregion
	}
}
