using System;

namespace Velsara.Common.Exceptions
{
    /// <summary>
    /// An error the application recognises by its type name, e.g. "EetCertificateAccessDenied".
    /// </summary>
    public class AppException : Exception
    {
        public AppException(string exceptionType, string message)
            : base(message)
        {
            ExceptionType = exceptionType;
        }

        public string ExceptionType { get; }
    }
}
