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
        #region Properties

        ///
        /// Gets the lattice site in the base lattice, chosen to be within the expanded lattice.
        /// 
        public Site BaseLatticeSite { get; private set; }

        #endregion
    }
}
