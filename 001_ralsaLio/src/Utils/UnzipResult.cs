/*
 * Carries a zip file's path, the paths extracted from it, and its password.
 */
using System.Collections.Generic;

namespace ralsaLio.Utils
{
    public class UnzipResult
    {
        public string ZipedFilePath { get; set; }
        public List<string> UnzippedFilePaths { get; set; }

        public string Password { get; set; }
    }
}
