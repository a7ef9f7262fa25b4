namespace Velsara.Terminals.Exceptions
{
    using System;

    /// <summary>
    /// Comming from the terminal
    /// </summary>
    internal class TerminalException : Exception
    {
        public TerminalException(string message) : base(message)
        {
        }
    }
}
