/*
 * Gives Prism an IDispatcher that passes both the thread check and main-thread scheduling straight
 * to Xamarin.Forms Device, with no queuing or state of its own.
 */
using System;
using ralsaLio.Providers;
using ralsaLio.Utils;
using Prism;
using Xamarin.Forms;
using Prism.Unity;
using Velsara.Common;
using Velsara.Common.Util;

namespace ralsaLio
{
    public partial class App : PrismApplication
    {
        class CustomFallbackDispatcher : IDispatcher
        {     
            public bool IsInvokeRequired
            {
                get
                {
                    return Device.IsInvokeRequired;
                }
            }

            public void BeginInvokeOnMainThread(Action action)
            {
                Device.BeginInvokeOnMainThread(action);
            }
        }
    }
}
