/*
 * Stores the name, company, address and contact strings of the final customer referenced by
 * documents with liquidations. The class holds data only.
 */
namespace Velsara.Print.Models
{
    public class PrintableFinalCustomer
    {
        public string CompanyName { get; set; }
        public string Division { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string CountryText { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }
}
