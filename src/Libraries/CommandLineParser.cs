/*
 * Accepts command-line arguments without reading them; Finish always throws NotSupportedException.
 */
using System;

namespace Atomic.Libraries
{
    [Serializable]
    public class CommandLineParser
    {
        public CommandLineParser(string[] args)
        {
        }

        public void Finish()
        {
            throw new NotSupportedException("Unsupported command line arguments.");
        }
    }
}
