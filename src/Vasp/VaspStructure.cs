/*
 * Extends Structure with the primitive cell found for a VASP result, while the full cell's basis,
 * lattice and sites go to the base class. The primitive structure is null when no reduction could
 * be made.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Atomic.Libraries;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;

#endregion

namespace Atomic.Vasp
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class VaspStructure : Structure
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VaspStructure"/> class.
        /// </summary>
        /// <param name="basis">The basis.</param>
        /// <param name="lattice">The lattice.</param>
        /// <param name="sites">The sites.</param>
        /// <param name="primitiveStructure"></param>
        public VaspStructure(Basis basis, Lattice lattice, IEnumerable<Site> sites, Structure primitiveStructure)
            : base(basis, lattice, sites)
        {
            PrimitiveStructure = primitiveStructure;
        }

        #endregion

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public override bool Equals(Structure other)
        {
            // Rebuilds a plain Structure from Lattice and Sites before comparing, so
            // PrimitiveStructure takes no part in equality.
            return new Structure(Lattice, Sites).Equals(other);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <value>The primitive structure.</value>
        public Structure PrimitiveStructure { get; private set; }
    }
}
