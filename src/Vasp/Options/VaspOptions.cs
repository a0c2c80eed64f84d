/*
 * Defines the INCAR options for a VASP run. Each VaspOption subclass turns its settings into
 * tag/value pairs by calling VaspIncar.Add in Write. VaspOptionCollection is the list that holds
 * these options, and its Add overloads format plain values into VaspIncarOption entries.
 * Constructors check their arguments and setters are private, so an option's settings are fixed
 * once it is built. WriteIncar walks the collection in list order, so tags reach the INCAR in the
 * order the options were added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace Atomic.Vasp.Options
{
    [Serializable]
    public class NoIonicUpdate : VaspOption
    {
        #region Construction

        public NoIonicUpdate() : this(null) {}

        /// <summary>
        /// Zero is accepted and only negative counts are rejected; when null, Write emits IBRION
        /// alone and no NSW tag.
        /// </summary>
        public NoIonicUpdate(int? outerLoopSteps)
        {
            if (outerLoopSteps != null && outerLoopSteps.Value < 0)
                throw new ArgumentException();

            OuterLoopSteps = outerLoopSteps;
        }

        #endregion

        public int? OuterLoopSteps { get; private set; }

        public override void Write(VaspIncar incar, DirectoryInfo directory)
        {
            incar.Add("IBRION", "-1", "No update of ions");

            if (OuterLoopSteps != null)
                incar.Add("NSW", OuterLoopSteps.Value.ToString());
        }
    }

    [Serializable]
    public class TetrahedronSmearing : VaspOption
    {
        #region Construction

        /// <summary>
        /// The default is the Blöchl-corrected variant with no SIGMA tag.
        /// </summary>
        public TetrahedronSmearing() : this(true) {}
        public TetrahedronSmearing(bool blochlCorrections) : this(blochlCorrections, null) {}

        /// <summary>
        /// Sigma must be strictly positive, and null leaves SIGMA unwritten; Blöchl corrections
        /// select ISMEAR -5, otherwise -4 is used.
        /// </summary>
        public TetrahedronSmearing(bool blochlCorrections, double? sigma)
        {
            if (sigma != null && sigma.Value <= 0)
                throw new ArgumentException();

            BlochlCorrections = blochlCorrections;
            Sigma = sigma;
        }

        #endregion

        public bool BlochlCorrections { get; private set; }
        public double? Sigma { get; private set; }

        public override void Write(VaspIncar incar, DirectoryInfo directory)
        {
            if (BlochlCorrections)
                incar.Add("ISMEAR", "-5", "Tetrahedron method smearing with Blöchl corrections");
            else
                incar.Add("ISMEAR", "-4", "Tetrahedron method smearing without Blöchl corrections");

            if (Sigma != null)
                incar.Add("SIGMA", Sigma.Value.ToString(CultureInfo.InvariantCulture));
        }
    }

    [Serializable]
    public class VaspIncarOption : VaspOption
    {
        #region Construction

        /// <summary>
        /// Name and value go straight to the INCAR with no checks; the VaspOptionCollection.Add
        /// overloads build these after formatting the value.
        /// </summary>
        public VaspIncarOption(string name, string value)
        {
            Name = name;
            Value = value;
        }

        #endregion

        public string Name { get; private set; }
        public string Value { get; private set; }

        public override void Write(VaspIncar incar, DirectoryInfo directory)
        {
            incar.Add(Name, Value);
        }
    }

    [Serializable]
    public abstract class VaspOption
    {
        #region Construction

        protected VaspOption() {}

        #endregion

        /// <summary>
        /// Called once per option while the INCAR is being built; implementations add their tags to
        /// incar, and none of the options here use directory.
        /// </summary>
        public abstract void Write(VaspIncar incar, DirectoryInfo directory);
    }

    [Serializable]
    public class VaspOptionCollection : List<VaspOption>
    {
        #region Construction

        /// <summary>
        /// Only this assembly can create a collection; VaspProblem owns one and copies it for each
        /// run with the second constructor.
        /// </summary>
        internal VaspOptionCollection() {}
        internal VaspOptionCollection(IEnumerable<VaspOption> options) : base(options) {}

        #endregion

        #region Operations

        public void Add(string name, string value)
        {
            base.Add(new VaspIncarOption(name, value));
        }

        public void Add(string name, bool value)
        {
            // Booleans use the Fortran logical spelling, so true becomes ".TRUE.".
            Add(name, (value) ? ".TRUE." : ".FALSE.");
        }

        public void Add(string name, double value)
        {
            // Invariant culture keeps a dot as the decimal separator, so EDIFF and ENCUT read the
            // same on any locale.
            Add(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void Add(string name, int value)
        {
            Add(name, value.ToString());
        }

        #endregion

    }

    [Serializable]
    public class VoskoWilkNusairInterpolation : VaspOption
    {
        #region Construction

        public VoskoWilkNusairInterpolation() {}

        #endregion

        public override void Write(VaspIncar incar, DirectoryInfo directory)
        {
            incar.Add("VOSKOWN", "1");
        }
    }
}
