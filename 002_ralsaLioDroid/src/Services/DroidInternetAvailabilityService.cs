/*
 * Reports whether the device has an active network through Android's ConnectivityManager.
 */
using Android.App;
using Android.Net;

using ralsaLio.Services;


using Xamarin.Essentials;

using Platform = Android.App.Application;

namespace ralsaLio.Droid.Services
{
    public class DroidInternetAvailabilityService : IInternetAvailabilityService
    {
        public bool IsOnline()
        {
            NetworkInfo networkInfo = ((ConnectivityManager)Platform.Context.GetSystemService(Android.Content.Context.ConnectivityService)).ActiveNetworkInfo;

            // With no active network the info is null; a network that is still connecting already
            // counts as online.
            return networkInfo != null && networkInfo.IsConnectedOrConnecting;
        }
    }
}
