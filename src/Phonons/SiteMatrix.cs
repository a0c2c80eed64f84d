/*
 * Pairs a site sequence with a two-dimensional array of space matrices by handing both to
 * LinkedMatrix, adding no behavior of its own.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Atomic.Libraries;
using Atomic.Libraries.Mathematics;

using Atomic.Structures;

#endregion

namespace Atomic.Phonons
{
    [Serializable]
    public class SiteMatrix : LinkedMatrix<Site, SpaceMatrix>
    {
        public SiteMatrix(IEnumerable<Site> sites, SpaceMatrix[,] entries)
            : base(sites, entries)
        {
        }
    }
}
