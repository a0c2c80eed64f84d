/*
 * Builds FileInfo and DirectoryInfo objects for paths under a directory or with an added suffix,
 * by plain path and string joining; nothing is created on disk.
 */
using System.IO;

namespace Atomic.Libraries
{
    public static class FileInfoExtensions
    {
        public static FileInfo AddFile(this DirectoryInfo directory, string name)
        {
            return new FileInfo(Path.Combine(directory.FullName, name));
        }

        public static FileInfo AddFileExtension(this FileInfo file, string extension)
        {
            // The extension is appended verbatim, so it needs its own dot: "a.txt" plus ".gz"
            // gives "a.txt.gz".
            return new FileInfo(file.FullName + extension);
        }

        public static DirectoryInfo AddDirectory(this DirectoryInfo directory, string name)
        {
            return new DirectoryInfo(Path.Combine(directory.FullName, name));
        }

        public static DirectoryInfo AddDirectory(this DirectoryInfo directory, params string[] names)
        {
            // Names nest in order, so ("a", "b") yields directory/a/b; an empty array returns the
            // input directory.
            foreach (string name in names)
            {
                directory = directory.AddDirectory(name);
            }
            return directory;
        }

    }
}
