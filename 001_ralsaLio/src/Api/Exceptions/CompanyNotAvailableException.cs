/*
 * Exception that marks an unavailable company; it carries no message or data.
 */
using System;

namespace ralsaLio.Api.Exceptions
{
    public class CompanyNotAvailableException : Exception
    {
        public CompanyNotAvailableException()
        {
        }
    }
}
