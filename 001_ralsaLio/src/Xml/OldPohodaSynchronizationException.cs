/*
 * Carries no data of its own; the server import catches it to stop and return its result early.
 */
using System;

namespace ralsaLio.Xml
{
    public class OldPohodaSynchronizationException : Exception
    {
    }
}
