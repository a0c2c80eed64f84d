/*
 * Adds the step size and the optional point count of a VASP finite-difference run to the INCAR, as
 * POTIM and NFREE. Both values are checked once in the constructor and cannot change afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using Atomic.Vasp.Options;

namespace Atomic.Vasp.LinearResponse
{
    [Serializable]
    public class LinearReponseFiniteDifferenceScheme : VaspOption
    {
        /// <summary>
        /// Leaves the point count unset, so NFREE is not written.
        /// </summary>
        public LinearReponseFiniteDifferenceScheme(Double stepSize)
            : this(stepSize, null)
        {
        }

        /// <param name="stepSize"> Step size of the Cartesian ion displacements. </param>
        /// <param name="points">Number of points to include in finite-difference scheme: 1 (forward difference),
        /// 2 (central difference), 4 (interpolation of forward and backward difference).</param>
        public LinearReponseFiniteDifferenceScheme(Double stepSize,
                                                   int? points)
        {
            // Only negative values are rejected, so a step size of zero passes this check.
            if (stepSize < 0)
            {
                throw new ArgumentException("Invalid step size.");
            }
            if (points != null && points != 1 && points != 2 && points != 4)
            {
                throw new ArgumentException("Invalid number of finite difference points.");
            }
            StepSize = stepSize;
            Points = points;
        }

        public override void Write(VaspIncar incar,
                                   DirectoryInfo directory)
        {
            // The "r" round-trip format writes the full double value, and invariant culture forces
            // a period, so 0.015 is written as "0.015".
            incar.Add("POTIM", StepSize.ToString("r", CultureInfo.InvariantCulture));
            if (Points != null)
            {
                incar.Add("NFREE", Points.Value.ToString());
            }
        }

        public double StepSize
        {
            get;
            private set;
        }

        public int? Points
        {
            get;
            private set;
        }
    }
}
