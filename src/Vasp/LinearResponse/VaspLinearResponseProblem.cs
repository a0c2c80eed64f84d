/*
 * Sets up a VASP linear-response run. It adds an IBRION option chosen from UseSymmetry and
 * FiniteDifference to the options the base problem prepares, and wraps the output in a
 * VaspLinearResponseResult. By default symmetry is on and finite differences are off.
 * RunLinearResponse only casts what Run returns, relying on Finalize producing that type.
 */
using System;
using System.IO;
using System.Xml;
using Atomic.Vasp.Options;

namespace Atomic.Vasp.LinearResponse
{
    /// <summary>
    /// Fundamental VASP linear response input, analogous to a <see cref="VaspSinglePointProblem"/>.
    /// </summary>
    [Serializable]
    public class VaspLinearResponseProblem : VaspProblem
    {
        public VaspLinearResponseProblem()
        {
            UseSymmetry = true;
            FiniteDifference = false;
        }

        /// <summary>
        /// Properly typed return of <see cref="VaspProblem.Run"/>.
        /// </summary>
        public VaspLinearResponseResult RunLinearResponse()
        {
            // The cast succeeds as long as Finalize returns a VaspLinearResponseResult, as the
            // override below does.
            return (VaspLinearResponseResult)Run();
        }

        protected override void Prepare(DirectoryInfo directory,
                                        VaspOptionCollection options)
        {
            // The base preparation runs first; the IBRION option is then appended to the same
            // collection.
            base.Prepare(directory, options);
            options.Add(new LinearResponse(UseSymmetry, FiniteDifference));
        }

        protected override VaspResult Finalize(DirectoryInfo directory,
                                               XmlDocument xml)
        {
            return new VaspLinearResponseResult(directory, xml);
        }

        public bool UseSymmetry
        {
            get;
            set;
        }

        public bool FiniteDifference
        {
            get;
            set;
        }

        [Serializable]
        private class LinearResponse : VaspOption
        {
            /// <summary>
            /// IBRION value fixed once in the constructor from the two flags.
            /// </summary>
            private int code;

            /// <param name="useSymmetry">Use symmetry operations to reduce number of perturbations.</param>
            public LinearResponse(bool useSymmetry,
                                  bool finiteDifference)
            {
                // see http://cms.mpi.univie.ac.at/wiki/index.php/IBRION
                if (finiteDifference)
                {
                    // With finite differences, the code is 6 when symmetry is used and 5 when it
                    // is not.
                    if (useSymmetry)
                    {
                        code = 6;
                    }
                    else
                    {
                        code = 5;
                    }
                }
                else
                {
                    // Without finite differences, the code is 8 when symmetry is used and 7 when
                    // it is not.
                    if (useSymmetry)
                    {
                        code = 8;
                    }
                    else
                    {
                        code = 7;
                    }
                }
            }

            public override void Write(VaspIncar incar,
                                       DirectoryInfo directory)
            {
                incar.Add("IBRION", code.ToString(), "Linear response");
            }
        }
    }
}
