/*
 * Sends exceptions to App Center crash reporting and never lets a reporting failure escape. It
 * also rethrows in DEBUG or UITESTS builds of the calling code.
 */
#define SEND_EXCEPTION
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.AppCenter.Crashes;

namespace ralsaLio.Services
{
    public class ExceptionService
    {
        public static void LogException(Exception e)
        {
            LogException(e, null);
        }

        /// <summary>
        /// Calls are kept only where SEND_EXCEPTION is defined at the call site. The define at the
        /// top of this file covers the one-argument overload above.
        /// </summary>
        [Conditional("SEND_EXCEPTION")]
        public static void LogException(Exception e, Dictionary<string, string> properties, params ErrorAttachmentLog[] attachments)
        {
            try
            {
                // Any exception from reporting is swallowed, so logging never breaks the caller's
                // flow.
                Crashes.TrackError(e, properties, attachments);
            }
            catch (Exception)
            {
                //Nic nedelej
            }
        }

        /// <summary>
        /// Kept only in callers built with DEBUG or UITESTS; it wraps the exception with the caller
        /// type's full name.
        /// </summary>
        [Conditional("DEBUG")]
        [Conditional("UITESTS")]
        public static void ThrowIfDebugOrUiTest(Type callerType, Exception e)
        {
            throw new Exception($"{callerType.FullName} exception", e);
        }
    }
}
