using System;
using System.Collections.Generic;
using Atomic.Phonons;
using Atomic.Structures;
using Atomic.Vasp;
using Atomic.Vasp.LinearResponse;

namespace Atomic.Thermodynamics
{
    /// <summary>
    /// Data used for a phonon calculation based on the linear response approach.
    /// </summary>
    [Serializable]
    public class PhononCalculation
    {
        public PhononCalculation()
        {
            LinearResponses = new List<PhononCalculationLinearResponse>();
        }

        /// <summary>
        /// Structure corresponding to a unit cell. All supercells will be built relative to this structure.
        /// </summary>
        public Structure BaseStructure
        {
            get;
            set;
        }

        /// <summary>
        /// Structure relaxed w.r.t. <see ref="BaseStructure"/>.
        /// </summary>
        public VaspResult RelaxationResult
        {
            get;
            set;
        }
        
        public Structure SuperStructure
        {
            get;
            set;
        }

        /// <summary>
        /// Contributions of the various supercell geometries.
        /// </summary>
        public List<PhononCalculationLinearResponse> LinearResponses
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Contribution of a supercell geometry with certain scaling constant to estimate the phonon frequencies of
    /// a base structure.
    /// </summary>
    [Serializable]
    public class PhononCalculationLinearResponse
    {
        public PhononCalculationLinearResponse()
        {
        }

        /// <summary>
        /// Scaling constant relating size of supercell to base structure, e.g. 2x2x2.
        /// </summary>
        public Double Scaling
        {
            get;
            set;
        }

        /// <summary>
        /// Result of (full ionic) relaxation of scaled (thus supercell-based) structure relative to base structure.
        /// </summary>
        public VaspResult ScaledRelaxationResult
        {
            get;
            set;
        }

        /// <summary>
        /// Result of single-point energy calculation of scaled structure relative to base structure.
        /// Used in e.g. quasi-harmonic approximation (finite strain technique).
        /// </summary>
        public VaspResult ScaledEnergyResult
        {
            get;
            set;
        }

        /// <summary>
        /// Result of VASP linear response calculations (finite-difference or density function perturbation theory).
        /// </summary>
        public VaspLinearResponseResult LinearResponseResult
        {
            get;
            set;
        }
    }
}
