using System;
using System.Collections.Generic;
using Atomic.Libraries;
using Atomic.Structures;

namespace Atomic.Clusters
{
    ///
    /// Represents a cluster function factor defined on a certain atom.
    /// 
    [Serializable]
    public class ClusterFunctionFactor
    {
        #region Instance fields

        private Dictionary<Atom, double> values;

        #endregion

        #region Constructor

        ///
        /// Creates an instance of the  class with the specified properties.
        /// 
        /// The atoms.
        /// The index.
        public ClusterFunctionFactor(IEnumerable<Atom> atoms, int index)
            : this(new ReadOnlyList<Atom>(atoms), index)
        {
        }

        ///
        /// Creates an instance of the  class with the specified properties.
        /// 
        /// 
        internal ClusterFunctionFactor(ReadOnlyList<Atom> atoms, int index)
        {
            var n = atoms.Count;

            if (index < 0 || index > n - 2)
            {
                throw new ArgumentException();
            }

            var m = 2 * Math.PI * Math.Ceiling(0.5 * (1 + index)) / n;

            values = new Dictionary<Atom, double>();
            for (var i = 0; i < n; i++)
            {
                var value = m * i;
                if (index % 2 == 0)
                {
                    value = Math.Cos(value);
                }
                else
                {
                    value = Math.Sin(value);
                }
                values[atoms[i]] = -value;
            }

            Atoms = atoms;
            Index = index;
        }

        #endregion

        #region Properties

        ///
        /// Gets the atoms.
        /// 
        /// 
        /// The atoms.
        /// 
        public ReadOnlyList<Atom> Atoms { get; private set; }

        ///
        /// Gets the index.
        /// 
        /// 
        /// The index.
        /// 
        public int Index { get; private set; }

        #endregion

        #region Methods

        ///
        /// Gets the value of the cluster function factor on the specified atom.
        /// 
        /// The atom.
        /// 
        /// The value of the cluster function factor on the specified atom.
        /// 
        public double Value(Atom atom)
        {
            double value;
            if (!values.TryGetValue(atom, out value))
            {
                throw new ArgumentException("The cluster isn't defined on the specified atom.");
            }
            return value;
        }

        #endregion
    }
}
