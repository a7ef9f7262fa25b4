/*
 * Exception that marks an unassigned device; it carries no message or data.
 */
using System;

namespace ralsaLio.Api.Exceptions
{
    public class DeviceNotAssignedException : Exception
    {
        public DeviceNotAssignedException()
        {
        }
    }
}
