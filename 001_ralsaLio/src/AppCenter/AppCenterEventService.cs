#define SEND_EVENT

using ralsaLio.AppCenter.Params.Event;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Microsoft.AppCenter.Analytics;
using System.Text.RegularExpressions;

namespace ralsaLio.AppCenter
{
    /// <summary>
    /// Implement service to track events in App Center
    /// </summary>
    public static class AppCenterEventService
    {
        /// <summary>
        /// Send event to App Center without additional params
        /// </summary>
        /// <param name="appCenterEventName">Encapsulate event name</param>
        public static void InvokeEvent(AppCenterEvent appCenterEventName)
        {
            // A null property set sends the event with its name only.
            InvokeEvent(appCenterEventName, null);
        }

        /// <summary>
        /// Send event to App Center with params
        /// </summary>
        /// <param name="eventParams">Encapsulate params with event name</param>
        public static void InvokeEvent(AppCenterEventParamsBase eventParams)
        {
            // The event name comes from the params object, so each params subclass decides which
            // event it reports.
            InvokeEvent(eventParams.AppCenterEvent, eventParams);
        }

        /// <summary>
        /// Send event to App Center
        /// </summary>
        /// <param name="appCenterEventName">Event name</param>
        /// <param name="properties">Additional params</param>
        [Conditional("SEND_EVENT")]
        private static void InvokeEvent(AppCenterEvent appCenterEventName, AppCenterEventParamsBase properties)
        {
            // Add not blocking task
            Task.Run(() =>
            {
                // Runs on a pool thread and swallows every exception, so analytics can never block
                // or crash the caller, and failures are silent.
                try
                {
                    // AppCenter validate name of event, because name cannot contain invalid symbols set invalid symbols to underscore symbol _
                    Regex regex = new Regex("[^0-9a-zA-Z_\\.\\s-]");

                    // Event track cannot throw exception, but ....
                    Analytics.TrackEvent(regex.Replace(appCenterEventName.ToString(), "_"), properties);
                }
                catch (Exception) { }
                // When SEND_EVENT is not defined, calls to this method are removed at compile time
                // and no event is sent.
                return;
            });
        }
    }
}
