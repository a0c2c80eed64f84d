using System;

namespace Atomic.Clusters
{
    ///
    /// Represents a function defined on a site of the lattice.
    /// 
    [Serializable]
    public class ClusterFunction
    {
        #region Constructors

        #endregion

        #region Properties

        #endregion

        #region Methods

        #endregion
    }
}
