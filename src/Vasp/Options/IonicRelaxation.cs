using System;
using System.Globalization;
using System.IO;

namespace Atomic.Vasp.Options
{
    [Serializable]
    public class IonicRelaxation : VaspOption
    {
        /// <summary>
        /// <see cref="IonicRelaxationAlgorithm.ConjugateGradient"/> is used as default algorithm.
        /// </summary>
        public IonicRelaxation(bool ions,
                               bool cellShape,
                               bool cellVolume)
            : this(ions, cellShape, cellVolume, IonicRelaxationAlgorithm.ConjugateGradient, null, null)
        {
        }

        /// <param name="ions"> If ions found to be too close this may fail, so make sure ion relaxation is enabled
        ///  (at least for results that are published). </param>
        /// <param name="cellShape"> Specifies whether the cell shape is allowed to change. </param>
        /// <param name="cellVolume"> Specifies whether the cell volume is allowed to change. </param>
        /// <param name="scalingConstant">Used as a damping factor to ensure convergence.
        ///  Nonzero values determine the length of the first displacements of ions along the gradient direction.</param>
        public IonicRelaxation(bool ions,
                               bool cellShape,
                               bool cellVolume,
                               IonicRelaxationAlgorithm algorithm,
                               int? steps,
                               double? scalingConstant)
        {
            Ions = ions;
            CellShape = cellShape;
            CellVolume = cellVolume;
            Algorithm = algorithm;
            Steps = steps;
            ScalingConstant = scalingConstant;
        }

        public override void Write(VaspIncar incar,
                                   DirectoryInfo directory)
        {
            if (Ions == false &&
                CellShape == false &&
                CellVolume == false)
            {
                // no need to introduce these flags if they specify that no relaxation needs to be performed
                return;
            }
            switch (Algorithm)
            {
                case IonicRelaxationAlgorithm.QuasiNewton:
                    incar.Add("IBRION", "1", "Quasi-Newton algorithm to relax ions");
                    break;
                case IonicRelaxationAlgorithm.ConjugateGradient:
                    incar.Add("IBRION", "2", "Conjugate-gradient algorithm to relax ions");
                    break;
                default:
                    throw new NotSupportedException();
            }
            if (Ions)
            {
                if (CellShape == false &&
                    CellVolume == false)
                {
                    incar.Add("ISIF", "2", "Relax ion positions only");
                }
                else if (CellShape == true &&
                         CellVolume == true)
                {
                    incar.Add("ISIF", "3", "Relax ion positions, cell shape, and cell volume");
                }
                else if (CellShape == true &&
                         CellVolume == false)
                {
                    incar.Add("ISIF", "4", "Relax ion positions and cell shape");
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else
            {
                if (CellShape == true &&
                    CellVolume == false)
                {
                    incar.Add("ISIF", "5", "Relax cell shape");
                }
                else if (CellShape == true &&
                         CellVolume == true)
                {
                    incar.Add("ISIF", "6", "Relax cell shape and cell volume");
                }
                else if (CellShape == false &&
                         CellVolume == true)
                {
                    incar.Add("ISIF", "7", "Relax cell volume");
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            if (Steps != null)
            {
                incar.Add("NSW", Steps.Value.ToString());
            }
            if (ScalingConstant != null)
            {
                incar.Add("POTIM", ScalingConstant.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public IonicRelaxationAlgorithm Algorithm
        {
            get;
            private set;
        }

        public bool Ions
        {
            get;
            private set;
        }

        public bool CellShape
        {
            get;
            private set;
        }

        public bool CellVolume
        {
            get;
            private set;
        }

        public int? Steps
        {
            get;
            private set;
        }

        public double? ScalingConstant
        {
            get;
            private set;
        }
    }
}
