// Stand-in for Microsoft.AppCenter.Analytics: events are appended to the App Center log file.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenterLog.Append("Event", name, properties);
        }
    }
}
