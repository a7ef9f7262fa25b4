/*
 * Exception whose message is always the localized NoApplicationAvailable resource, however it was
 * created.
 */
using System;
using ralsaLio.Resources;

namespace ralsaLio.Exceptions
{
    public class NoPdfApplicationAvailableException : Exception
    {
        public override string Message => Strings.NoApplicationAvailable;
    }
}
