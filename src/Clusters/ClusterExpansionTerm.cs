using System;
using System.Diagnostics;
using System.Globalization;

namespace Atomic.Clusters
{
    ///
    /// Describes a single term in the cluster expansion.
    /// 
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class ClusterExpansionTerm
    {
        #region Constructors

        ///
        /// Creates an instance of the  class with the specified properties.
        /// 
        /// The cluster.
        /// The coefficient.
        public ClusterExpansionTerm(ClusterClass cluster, double coefficient)
        {
            Cluster = cluster;
            Coefficient = coefficient;
        }

        #endregion

        #region Properties

        ///
        /// Gets the cluster.
        /// 
        /// 
        /// The cluster.
        /// 
        public ClusterClass Cluster { get; private set; }

        ///
        /// Gets the coefficient.
        /// 
        /// 
        /// The coefficient.
        /// 
        public double Coefficient { get; private set; }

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
            return string.Format(CultureInfo.InvariantCulture,
                                 "Points = {0}, Multiplicity = {1}, MaxDistance = {2:f4}, Coefficient = {3:f6}",
                                 Cluster.Points.Count,
                                 Cluster.Multiplicity,
                                 Cluster.MaxDistance,
                                 Coefficient);
        }

        #endregion
    }
}
