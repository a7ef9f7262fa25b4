/*
 * Builds a SEND intent with a file URI and an optional recipient, plus a subject and body, then
 * shows the system chooser from the current activity.
 */
using System;

using Android.Content;
using Android.Net;
using Plugin.CurrentActivity;
using ralsaLio.Resources;
using ralsaLio.Utils;

namespace ralsaLio.Droid.Utils
{
    internal static class ShareHelper
    {
        internal static void Share(Android.Net.Uri uri, string mimeType, EmailContainer emailContainer)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraStream, uri);
            // A blank recipient adds no EXTRA_EMAIL and leaves the address for the user to fill
            // in.
            if (!string.IsNullOrWhiteSpace(emailContainer.To))
            {
                intent.PutExtra(Intent.ExtraEmail, new[] { emailContainer.To });
            }

            intent.PutExtra(Intent.ExtraSubject, emailContainer.Subject);
            intent.PutExtra(Intent.ExtraText, emailContainer.Body);

            intent.SetType(mimeType);
            // Read permission on the stream URI lets the receiving app open the file.
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);

            CrossCurrentActivity.Current.Activity.StartActivity(
                Intent.CreateChooser(intent, Strings.Share));
        }
    }
}
