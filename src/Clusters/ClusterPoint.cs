using System;
using System.Diagnostics;
using Atomic.Libraries.Mathematics;
using Atomic.Structures;

namespace Atomic.Clusters
{
    ///
    /// Describes a single cluster point - a site on the base lattice.
    /// 
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class ClusterPoint
    {
        #region Constructors

        ///
        /// Creates an instance of the  class with the specified properties.
        /// 
        /// The site.
        /// The position in the expanded lattice.
        /// The clusterFunction.
        public ClusterPoint(Site site, SpaceVector position, ClusterFunctionFactor clusterFunction)
        {
            LatticeSite = site;
            Position = position;
            ClusterFunction = clusterFunction;
        }

        #endregion

        #region Properties

        ///
        /// Gets the cluster function.
        /// 
        public ClusterFunctionFactor ClusterFunction { get; private set; }

        ///
        /// Gets the lattice site.
        /// 
        public Site LatticeSite { get; private set; }

        ///
        /// Gets the position.
        /// 
        public SpaceVector Position { get; private set; }

        ///
        /// Gets the debugger display.
        /// 
        /// 
        /// The debugger display.
        /// 
        private string DebuggerDisplay
        {
            get
            {
                return ToString();
            }
        }

        #endregion

        #region Methods

        ///
        /// Returns a  that represents this instance.
        /// 
        /// 
        /// A  that represents this instance.
        /// 
        public override string ToString()
        {
            return Position.ToString();
        }

        #endregion
    }
}
