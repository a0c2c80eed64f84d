using System;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;

namespace Atomic.Clusters
{
    ///
    /// Describes a site in the expanded lattice of a cluster.
    /// 
    [Serializable]
    public partial class ExpandedLatticeSite : Site
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of the <see cref="ExpandedLatticeSite"/> class: the base lattice site repeated at the given position.
        /// </summary>
        /// <param name="baseLatticeSite">The lattice site in the base lattice.</param>
        /// <param name="position">The position in the expanded lattice.</param>
        public ExpandedLatticeSite(Site baseLatticeSite, Position position)
            : base(baseLatticeSite.Atom, position)
        {
            BaseLatticeSite = baseLatticeSite;
        }

        #endregion

        #region Properties

        ///
        /// Gets the lattice site in the base lattice, chosen to be within the expanded lattice.
        /// 
        public Site BaseLatticeSite { get; private set; }

        #endregion
    }
}
