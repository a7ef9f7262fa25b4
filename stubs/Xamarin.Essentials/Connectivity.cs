// Stand-in for Xamarin.Essentials' Connectivity: network access read from this machine's network
// interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Local,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Internet when an interface other than loopback is up, Local when only loopback is.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                NetworkInterface[] upInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(i => i.OperationalStatus == OperationalStatus.Up)
                    .ToArray();

                if (upInterfaces.Any(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    return NetworkAccess.Internet;
                }

                return upInterfaces.Length > 0 ? NetworkAccess.Local : NetworkAccess.None;
            }
        }
    }
}
