/*
 * Gives the shared account storage base class an Android Xamarin.Auth store protected by a fixed
 * password.
 */
using Android.Content;
using ralsaLio.SecureStorage;
using Plugin.CurrentActivity;
using Xamarin.Auth;

namespace ralsaLio.Droid.SecureStorage
{
    public class AndroidAccountStoreService : AccountStoreService
    {
        private const string AccountStorePass = "ACCOUNT_STORE_PASSWORD";

        protected override AccountStore GetAccountStore()
        {
            // Casts the current activity to a Context, so an activity must be active when this
            // runs.
            return AccountStore.Create((Context)CrossCurrentActivity.Current.Activity, AccountStorePass);
        }
    }
}
