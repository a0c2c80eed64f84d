using System;
using System.Globalization;
using System.IO;
using Atomic.Libraries;

namespace Atomic.Vasp.Options
{
    /// <summary>
    /// Method for mesoscopic approximation of continuous integrals in reciprocal space,
    /// using an even integral spacing of quadrature nodes.
    /// </summary>
    /// <remarks>This class is used through KPOINTS.</remarks>
    [Serializable]
    public class MonkhorstPackMesh : VaspOption
    {
        /// <param name="length"> Used to automatically determine the k-point value of each direction
        /// based on the reciprocal lattice vector length. </param>
        public MonkhorstPackMesh(double length)
        {
            Kpoints = new ReadOnlyList<string>(
                new string[]
                    {
                        "Automatic mesh",
                        "0",
                        "Auto",
                        length.ToString(CultureInfo.InvariantCulture)
                    });
        }

        /// <param name="n1">Number of divisions along first reciprocal lattice vector.</param>
        /// <param name="n2">Number of divisions along second reciprocal lattice vector.</param>
        /// <param name="n3">Number of divisions along third reciprocal lattice vector.</param>
        public MonkhorstPackMesh(int n1,
                                 int n2,
                                 int n3)
            : this(n1, n2, n3, 0, 0, 0)
        {
        }

        public MonkhorstPackMesh(int n1, int n2, int n3, double s1, double s2, double s3)
        {
            Kpoints = new ReadOnlyList<string>(
                new[]
                    {
                        "Automatic mesh",
                        "0",
                        "Monkhorst-Pack",
                        String.Format("{0} {1} {2}", n1, n2, n3),
                        String.Format(CultureInfo.InvariantCulture, "{0:r} {1:r} {2:r}", s1, s2, s3)
                    });
        }

        public override void Write(VaspIncar incar,
                                   DirectoryInfo directory)
        {
            // write KPOINTS file
            Write(Path.Combine(directory.FullName, "KPOINTS"));
        }

        private void Write(String fileName)
        {
            File.WriteAllLines(fileName, Kpoints);
        }

        public ReadOnlyList<String> Kpoints
        {
            get;
            private set;
        }
    }
}
