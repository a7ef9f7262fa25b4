namespace ralsaLio.Api.Models
{
    using System;
    using AdditionalInformation;

    /// <summary>
    /// A business partner of the address book as the business-partner route sends and takes it.
    /// </summary>
    public class BusinessPartnerDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public string IC { get; set; }

        public string DIC { get; set; }

        public string CompanyName { get; set; }

        public string Name { get; set; }

        public string Division { get; set; }

        public string Street { get; set; }

        public string Zip { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string MobilePhone { get; set; }

        public string Fax { get; set; }

        public string Web { get; set; }

        public string Number { get; set; }

        public int? DueDateLimit { get; set; }

        public string Contract { get; set; }

        public string SellingPriceType { get; set; }

        public Guid? PaymentTypeGuid { get; set; }

        public string Groups { get; set; }

        public string Keys { get; set; }

        public Guid? CentreGuid { get; set; }

        public Guid? ActivityGuid { get; set; }

        public string Message { get; set; }

        public DateTimeOffset? ServerModifiedDate { get; set; }

        /// <summary>
        /// Filled by the server on a save, for example with a record-limit warning.
        /// </summary>
        public AdditionalInfoList AdditionalInfoList { get; set; } = new AdditionalInfoList();
    }
}
