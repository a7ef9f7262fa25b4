/*
 * Exception type that ServiceBox code throws, carrying only a message.
 */
using System;

namespace ralsaLio.ServiceBox
{
    public class ServiceBoxException : Exception
    {
        public ServiceBoxException(string message) : base(message)
        {
        }
    }
}
