using System;
using System.IO;

// The program keeps its state in statics (GlobalSettings, Globals): the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Torlevik.Tests
{
    // Where the checkout is: the folder above the test binaries that holds src/Torlevik.csproj.
    static class Repository
    {
        internal static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "src", "Torlevik.csproj")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return dir;
            }
        }
    }
}
