/*
 * Credential name strings, a user name and a password for each of two servers; only the MServer
 * values drop the field names' leading "M".
 */
namespace ralsaLio.Constants
{
    /// <summary>
    /// Some constants for credentials names.
    /// </summary>
    public class ServerCredentialsNames
    {
        public const string MServerUserName = "ServerUserName";
        public const string MServerPassword = "ServerPassword";
        public const string MphUserName = "MphUserName";
        public const string MphPassword = "MphPassword";
    }
}
