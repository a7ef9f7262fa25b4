/*
 * Static helpers that check whether a string is a dotted IPv4 address and whether a number is a
 * valid port.
 */
using System.Linq;

namespace Velsara.Common.Services
{
    public static class NetValidationUtils
    {
        public static bool IsIpAdress(string ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress))
                return false;

            string[] ipAddressParts = ipAddress.Split('.');

            if (ipAddressParts.Length != 4)
                return false;

            return ipAddressParts.All(octet => byte.TryParse(octet, out _));
        }
        
        public static bool IsPort(int port)
        {
            return port >= 0 && port <= 65535;
        }
    }
}
