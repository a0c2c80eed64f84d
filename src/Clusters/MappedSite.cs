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
        #region Constructors

        /// <summary>
        /// Creates an instance of the <see cref="MappedSite"/> class: the atom of the structure's site on the expanded lattice's site.
        /// </summary>
        /// <param name="baseStructureSite">The site in the base structure.</param>
        /// <param name="expandedLatticeSite">The site in the expanded lattice.</param>
        public MappedSite(Site baseStructureSite, Site expandedLatticeSite)
            : base(baseStructureSite.Atom, expandedLatticeSite.Position)
        {
            BaseStructureSite = baseStructureSite;
            ExpandedLatticeSite = expandedLatticeSite;
        }

        #endregion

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
