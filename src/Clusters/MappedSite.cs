using System;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;

namespace Atomic.Clusters
{
    ///
    /// Describes a mapped site of a mapped structure.
    /// 
    [Serializable]
    public partial class MappedSite : Site
    {
        #region Properties

        ///
        /// Gets the site in the base structure.
        /// 
        public Site BaseStructureSite { get; private set; }

        ///
        /// Gets the site in the expanded lattice.
        /// 
        public Site ExpandedLatticeSite { get; private set; }

        #endregion
    }
}
