namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// The company's licence as the server states it; IsValid and ValidTo are the server's verdict,
    /// Description its text for the user.
    /// </summary>
    public class LicenceInfoDto
    {
        public string CustomerId { get; set; }

        public string IdentificationNumber { get; set; }

        public bool IsValid { get; set; }

        public string Description { get; set; }

        public DateTimeOffset? ValidTo { get; set; }

        public MphVariantType MphVariant { get; set; }

        public LicenceOriginEnum LicenceOrigin { get; set; }
    }
}
