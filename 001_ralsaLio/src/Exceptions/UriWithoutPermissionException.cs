/*
 * Exception whose message formats the resource string AccessToPathDenied with the given path.
 */
using ralsaLio.Resources;
using System;

namespace ralsaLio.Exceptions
{
    public class UriWithoutPermissionException : Exception
    {
        public override string Message { get; }
        public UriWithoutPermissionException(string path)
        {
            Message = string.Format(Strings.AccessToPathDenied, path);
        }
    }
}
