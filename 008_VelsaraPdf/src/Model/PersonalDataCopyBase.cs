namespace Velsara.Pdf.Model
{
    /// <summary>
    /// The personal data held about a business partner and who processes them, printed as a copy
    /// for the partner.
    /// </summary>
    public abstract class PersonalDataCopyBase
    {
        public string CompanyName { get; set; }

        public string Division { get; set; }

        public string Name { get; set; }

        public string Street { get; set; }

        public string ZIP { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string IC { get; set; }

        public string DIC { get; set; }

        public string ICDPH { get; set; }

        public string Phone { get; set; }

        public string MobilePhone { get; set; }

        public string Email { get; set; }

        public string Web { get; set; }

        public string DataManagerCompanyName { get; set; }

        public string DataManagerName { get; set; }

        public string DataManagerIC { get; set; }

        public string DataProtectionOfficer { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Notice printed above the footer.
        /// </summary>
        public string Notice { get; set; }
    }
}
