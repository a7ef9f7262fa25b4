// Stand-in for Microsoft.AppCenter.Crashes: handled errors are appended to the App Center log
// file.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>
        /// Writes the exception with its stack and inner exceptions, and the number of attachments.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            AppCenterLog.Append("Error", $"({attachments?.Length ?? 0} attachments) {exception}", properties);
        }
    }
}
