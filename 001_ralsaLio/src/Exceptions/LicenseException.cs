/*
 * Internal exception whose only data is the message handed straight to the base Exception.
 */
using System;

namespace ralsaLio.Exceptions
{
    class LicenseException : Exception
    {
        internal LicenseException(string message)
            : base(message)
        {
        }
    }
}
