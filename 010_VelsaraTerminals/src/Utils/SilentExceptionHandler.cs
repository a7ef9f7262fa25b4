/*
 * Routes swallowed exceptions into the SilentExceptions list of the registered TerminalService.
 * Only a weak reference is kept, so the service can still be collected. Exceptions are dropped
 * before any registration or after the service has been collected.
 */
using System;

namespace Velsara.Terminals.Utils
{
    internal static class SilentExceptionHandler
    {
        private static WeakReference<TerminalService> TerminalService { get; set; }

        internal static void RegisterTarget(TerminalService service)
        {
            TerminalService = new WeakReference<TerminalService>(service);
        }

        internal static void LogException(Exception e)
        {
            TerminalService terminalService;
            if (TerminalService != null && TerminalService.TryGetTarget(out terminalService))
            {
                terminalService.SilentExceptions.Add(e);
            }
        }
    }
}
