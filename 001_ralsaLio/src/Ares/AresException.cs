/*
 * An exception whose message always starts with "ARES Exception: ".
 */
using System;

namespace ralsaLio.Ares
{
    public class AresException : Exception
    {
        public AresException(string message) : base("ARES Exception: " + message)
        {
        }
    }
}
