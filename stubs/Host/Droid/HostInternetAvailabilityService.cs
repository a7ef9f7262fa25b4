// Stands in for 002's DroidInternetAvailabilityService: online when this machine has a network
// connection up (Android's active network).
using System.Net.NetworkInformation;
using ralsaLio.Services;

namespace Host.Droid
{
    public class HostInternetAvailabilityService : IInternetAvailabilityService
    {
        public bool IsOnline()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
