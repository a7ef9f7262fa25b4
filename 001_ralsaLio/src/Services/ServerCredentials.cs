using System;

namespace ralsaLio.Services
{
    /// <summary>
    /// A company's user names and passwords for mServer and for the accounting server, as the
    /// account store holds them.
    /// </summary>
    public class ServerCredentials
    {
        public Guid CompanyId { get; set; }

        public string MServerUserName { get; set; }
        public string MServerPassword { get; set; }

        public string MphUserName { get; set; }
        public string MphPassword { get; set; }
    }
}
