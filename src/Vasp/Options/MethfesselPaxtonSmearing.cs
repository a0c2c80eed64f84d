/*
 * Writes the Methfessel-Paxton order as ISMEAR and, when one is given, the sigma as SIGMA into the
 * INCAR. The order must be at least 1 and sigma must be positive. The parameterless constructor
 * uses order 1 and leaves SIGMA out of the INCAR.
 */
using System;
using System.Globalization;
using System.IO;

namespace Atomic.Vasp.Options
{
    /// <summary>
    /// N-th order Methfessel-Paxton smearing of partial electron occupancies with specified sigma value.
    /// Default sigma value is 0.2 eV.
    /// </summary>
    [Serializable]
    public class MethfesselPaxtonSmearing : VaspOption
    {
        public MethfesselPaxtonSmearing()
            : this(1)
        {
        }

        public MethfesselPaxtonSmearing(int order)
            : this(order, null)
        {
        }

        public MethfesselPaxtonSmearing(int order,
                                        double? sigma)
        {
            if (order < 1)
            {
                throw new ArgumentException();
            }
            // A null sigma passes this check and means SIGMA is not written; an explicit zero is
            // rejected.
            if (sigma != null && sigma <= 0)
            {
                throw new ArgumentException();
            }
            Order = order;
            Sigma = sigma;
        }

        public override void Write(VaspIncar incar,
                                   DirectoryInfo directory)
        {
            // ISMEAR equals the order directly, so order 2 writes ISMEAR = 2.
            incar.Add("ISMEAR", Order.ToString(), "Methfessel-Paxton method smearing");
            if (Sigma != null)
            {
                // Invariant culture writes the decimal separator as a period, as in 0.2 rather
                // than 0,2.
                incar.Add("SIGMA", Sigma.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public int Order
        {
            get;
            private set;
        }

        public double? Sigma
        {
            get;
            private set;
        }
    }
}
