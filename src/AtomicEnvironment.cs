/*
 * Static helpers that parse comma-, space- or tab-separated numbers into arrays, vectors and
 * matrices, and that read HOSTNAME and HOME from the environment. All number parsing uses the
 * invariant culture, so a dot is the decimal separator whatever the machine locale.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Atomic.Libraries.Mathematics;

#endregion

namespace Atomic
{
    /// <summary>
    /// 
    /// </summary>
    public static class AtomicEnvironment
    {
        #region Mathematics

        // The following methods can be used to parse CSV output.
        // \remark A lot of common parsers use lists without a comma delimiter.
        /// <summary>
        /// Parses the array.
        /// </summary>
        /// <param name="entries">The entries.</param>
        /// <returns></returns>
        public static double[] ParseArray(string entries)
        {
            List<double> list = new List<double>();
            // Splits on commas, spaces and tabs and skips empty pieces, so runs of separators are
            // allowed; for example, "1.0, 2.0\t3" yields 1, 2, 3. Any non-numeric piece throws
            // FormatException.
            foreach (string entry in entries.Split(',', ' ', '\t'))
            {
                if (entry != "")
                    list.Add(double.Parse(entry, CultureInfo.InvariantCulture));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Parses the vector.
        /// </summary>
        /// <param name="entries">The entries.</param>
        /// <returns></returns>
        public static Vector ParseVector(string entries)
        {
            return new Vector(ParseArray(entries));
        }

        /// <summary>
        /// Parses the space vector.
        /// </summary>
        /// <param name="entries">The entries.</param>
        /// <returns></returns>
        public static SpaceVector ParseSpaceVector(string entries)
        {
            return new SpaceVector(ParseArray(entries));
        }

        /// //This method is very specific for the outcar parser, and should probably be removed or reworked at some point
        /// <summary>
        /// 
        /// </summary>
        /// <param name="entry1"></param>
        /// <param name="entry2"></param>
        /// <param name="entry3"></param>
        /// <returns></returns>
        public static SpaceVector ParseSpaceVector(string entry1, string entry2, string entry3)
        {
            // Each entry must be a single number, because unlike the one-string overload no
            // splitting is done.
            return new SpaceVector(double.Parse(entry1, CultureInfo.InvariantCulture), double.Parse(entry2, CultureInfo.InvariantCulture), double.Parse(entry3, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Parses the space matrix.
        /// </summary>
        /// <param name="row1">The row1.</param>
        /// <param name="row2">The row2.</param>
        /// <param name="row3">The row3.</param>
        /// <returns></returns>
        public static SpaceMatrix ParseSpaceMatrix(string row1, string row2, string row3)
        {
            // Returns the transpose of the matrix made from the three parsed vectors in order.
            return SpaceMatrix.Transpose(new SpaceMatrix(ParseSpaceVector(row1), ParseSpaceVector(row2), ParseSpaceVector(row3)));
        }

        #endregion

        #region Environment Variables

        /// <summary>
        /// Gets the name of the host.
        /// </summary>
        /// <value>The name of the host.</value>
        public static string HostName
        {
            // Null when HOSTNAME is not set.
            get { return Environment.GetEnvironmentVariable("HOSTNAME"); }
        }

        /// <summary>
        /// Cached after the first successful read of HOME.
        /// </summary>
        private static DirectoryInfo homeDirectory;

        /// <summary>
        /// Gets the home directory.
        /// </summary>
        /// <value>The home directory.</value>
        /// <exception cref="System.Exception">Undefined HOME directory.</exception>
        public static DirectoryInfo HomeDirectory
        {
            get
            {
                // Until HOME is found, each call retries and throws again; once the value is
                // cached, later changes to HOME are ignored.
                if (homeDirectory == null)
                {
                    string path = Environment.GetEnvironmentVariable("HOME");
                    if (path == null)
                        throw new Exception("Undefined HOME directory.");

                    homeDirectory = new DirectoryInfo(path);
                }
                return homeDirectory;
            }
        }

        #endregion
    }
}
