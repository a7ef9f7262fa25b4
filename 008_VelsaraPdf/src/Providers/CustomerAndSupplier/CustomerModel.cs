namespace Velsara.Pdf.Providers.CustomerAndSupplier
{
    /// <summary>
    /// The customer as printed on documents, with an optional delivery address.
    /// </summary>
    public class CustomerModel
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

        /// <summary>
        /// True prints the main address even when a delivery address is set.
        /// </summary>
        public bool ShowOnlyCustomerMainAddress { get; set; }

        /// <summary>
        /// True when the delivery address below is filled in and may be printed.
        /// </summary>
        public bool IsSetableDeliveryAddress { get; set; }

        public string DeliveryCompanyName { get; set; }

        public string DeliveryDivision { get; set; }

        public string DeliveryName { get; set; }

        public string DeliveryStreet { get; set; }

        public string DeliveryZIP { get; set; }

        public string DeliveryCity { get; set; }

        public string DeliveryCountry { get; set; }
    }
}
