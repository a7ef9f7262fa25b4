/*
 * Launcher activity that forwards each start to MainActivity. It handles viewing files with the
 * app's extension from file or content URIs, and also attached USB devices. It builds a new
 * MainActivity intent, copies the opened URI or a printable USB device into it under extras
 * MainActivity reads, and starts it. NoHistory drops the splash from the back stack once it has
 * handed off.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using Plugin.CurrentActivity;
using Velsara.Print.Droid.Utils;

namespace ralsaLio.Droid
{
    /// <summary>
    /// Aplikace se vždy spouští z této aktivity
    /// Předá data z intentu do MainActivity a spustí ji
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new[] { "file", "content" },
        DataHost = "*",
        DataMimeType = "*/*",
        DataPathPatterns = new[] { ".*\\\\.ralsaLio", ".*\\\\..*\\\\.ralsaLio", ".*\\\\..*\\\\..*\\\\.ralsaLio" }
    )]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }
        , Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }
        , DataScheme = "content"
        , DataMimeType = "application/octet-stream"
        , DataPathPattern = ".*\\\\.ralsaLio"
    )]
    [IntentFilter(new[] { Android.Hardware.Usb.UsbManager.ActionUsbDeviceAttached })]
    [MetaData(Android.Hardware.Usb.UsbManager.ActionUsbDeviceAttached, Resource = "@xml/device_filter")]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);

            var intentAction = Intent.Action;

            Intent intent = new Intent(this, typeof(MainActivity));
            // For a VIEW intent the opened URI is passed on, and StartPackageUriSet marks that the
            // data was set.
            if (Android.Content.Intent.ActionView.Equals(intentAction))
            {
                Android.Net.Uri uriPath = Intent.Data;

                intent.SetData(uriPath);
                // SetFlags replaces all flags, so read permission on the forwarded URI is the only
                // one set.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                intent.PutExtra("StartPackageUriSet", true);
            }
            else if(Android.Hardware.Usb.UsbManager.ActionUsbDeviceAttached.Equals(intentAction))
            {
                // A USB device is forwarded only when it is present and DroidPrintHelper accepts
                // it as a printer.
                var usbDevice = Intent.GetParcelableExtra(Android.Hardware.Usb.UsbManager.ExtraDevice) as Android.Hardware.Usb.UsbDevice;
                if (usbDevice != null)
                {
                    if(DroidPrintHelper.CanDevicePrint(usbDevice))
                    {
                        intent.PutExtra("UsbPrinterAttached", (Android.OS.IParcelable?)usbDevice);
                    }
                }
            }

            // Any other action, such as a plain launcher tap, starts MainActivity with no data or
            // extras.
            StartActivity(intent);
        }
    }
}
