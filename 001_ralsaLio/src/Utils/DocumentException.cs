/*
 * Internal exception type that carries only a message about a document.
 */
using System;

namespace ralsaLio.Utils
{
    internal class DocumentException : Exception
    {
        public DocumentException(string message)
            : base(message)
        {
        }
    }
}
