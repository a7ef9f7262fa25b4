namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// Identity and address of the company. AccountancyType 0 means double entry and PayerType 0
    /// means no VAT payer; any other value means the opposite.
    /// </summary>
    public class CompanySettingsDto
    {
        public Guid Guid { get; set; }

        public string IC { get; set; }

        public string DIC { get; set; }

        public string PhCustomerId { get; set; }

        public string CompanyName { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string Street { get; set; }

        public string ZIP { get; set; }

        public string City { get; set; }

        public string Phone { get; set; }

        public string MobilePhone { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string Web { get; set; }

        public int AccountancyType { get; set; }

        public int PayerType { get; set; }
    }
}
