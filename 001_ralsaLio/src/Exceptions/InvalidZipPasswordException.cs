/*
 * Marker exception with no members of its own; callers recognise the condition only by its type.
 */
using System;

namespace ralsaLio.Exceptions
{
    public class InvalidZipPasswordException : Exception
    {
    }
}
