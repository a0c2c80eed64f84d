/*
 * Reads a finished VASP linear-response run from its vasprun.xml. It counts the atoms and their
 * weights from the atom-type table, takes the Hessian, and splits it into 3×3 force-constant
 * blocks keyed by the final structure's sites. It then builds a VaspPhonons object from this
 * result and the run directory. All parsing happens in the constructor, after the base class has
 * handled the common output.
 */
using System;
using System.IO;
using System.Xml;
using Atomic.Libraries.Mathematics;
using Atomic.Phonons;

namespace Atomic.Vasp.LinearResponse
{
    [Serializable]
    public class VaspLinearResponseResult : VaspResult
    {
        public VaspLinearResponseResult(DirectoryInfo directory)
            : this(directory, ReadXml(directory))
        {
        }

        /// <param name="xml">vasprun.xml</param>
        internal VaspLinearResponseResult(DirectoryInfo directory,
                                          XmlDocument xml)
            : base(directory, xml)
        {
            // The atom weights and the Hessian come only from vasprun.xml, so a null document is
            // rejected.
            if (xml == null)
            {
                throw new ArgumentException("Parsing linear response output requires vasprun.xml.");
            }
            ReadVasprun(xml);
            // Built last, after ForceConstants is set, because it is handed this instance.
            Phonons = new VaspPhonons(this, directory);
        }

        private void ReadVasprun(XmlDocument xml)
        {
            Parse(xml["modeling"]);
        }

        private void Parse(XmlNode modelingNode)
        {
            // count atoms
            int n = 0;
            var atomicWeights = new System.Collections.Generic.List<Double>();
            // Each rc row of the atomtypes set describes one species: column 0 is its atom count
            // and column 2 its weight, repeated once per atom. For example, rows (2, …, 24.3) and
            // (1, …, 16.0) give the weights [24.3, 24.3, 16.0] and n = 3.
            foreach (XmlNode rcNode in modelingNode["atominfo"].FindNode("array", "atomtypes")["set"])
            {
                if (rcNode.Name == "rc")
                {
                    for (int i = 0; i < Int32.Parse(rcNode.ChildNodes[0].InnerText); i++)
                    {
                        atomicWeights.Add(rcNode.ChildNodes[2].ToDouble());
                        n++;
                    }
                }
            }
            // Atoms are matched to the final structure's sites by position in order, so the two
            // counts must agree.
            if (n != FinalStructure.Sites.Count)
            {
                throw new Exception("Inconsistent number of atoms.");
            }

            // get Hessian node
            XmlNode hessianNode = null;
            // When several calculation nodes hold a hessian, the last one wins; when none does,
            // hessianNode stays null and the parsing below throws.
            foreach (XmlNode calculationNode in modelingNode)
            {
                if (calculationNode.Name == "calculation" &&
                    calculationNode["dynmat"] != null &&
                    calculationNode["dynmat"].FindNode("varray", "hessian") != null)
                {
                    hessianNode = calculationNode["dynmat"].FindNode("varray", "hessian");
                }
            }

            // parse Hessian
            Matrix hessian = Matrix.Zero(3*n, 3*n);
            for (int k = 0; k < 3*n; k++)
            {
                // Row k of the varray is written as row k of the 3n×3n matrix, starting at column
                // 0.
                hessian = hessian.SetMatrix(k, 0, Matrix.Transpose((Matrix)hessianNode.ChildNodes[k].ToVector()));
            }
            var fc = new SpaceMatrix[n, n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    // Block (i, j) is the 3×3 submatrix starting at row 3i and column 3j,
                    // multiplied by −√(m_i·m_j). For example, i = 1 and j = 0 take rows 3–5 and
                    // columns 0–2.
                    fc[i, j] = new SpaceMatrix(hessian.GetMatrix(3*i, 3*j, 3, 3).ToArray())*-Math.Sqrt(atomicWeights[i]*atomicWeights[j]);
                }
            }
            ForceConstants = new SiteMatrix(FinalStructure.Sites, fc);
        }

        #region Properties

        public VaspPhonons Phonons
        {
            get;
            private set;
        }

        // (in units of eV/Å^2)
        public SiteMatrix ForceConstants
        {
            get;
            private set;
        }

        #endregion
    }
}
