/*
 * Wraps an IOException, reusing its message and keeping it as the inner exception, and records
 * which file path was involved.
 */
using System;
using System.IO;

namespace ralsaLio.Exceptions
{
    public class FileUsedByAnotherProcessException : Exception
    {
        public string FilePath { get; }

        public FileUsedByAnotherProcessException(string filePath, IOException ioException) : base(ioException.Message, ioException)
        {
            FilePath = filePath;
        }
    }
}
