/*
 * Light business-partner record holding a sync id, company name, name, city and normalized name.
 * Its BusinessPartnerName comes from the GetBusinessPartnerName extension for
 * IBusinessPartnerSupport.
 */
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.Extensions;

namespace ralsaLio.Models
{
    public class BusinessPartnerSimple : EntityBase, IBusinessPartnerSupport
    {
        public int PhId { get; set; }
        public string CompanyName { get; set; }
        public string Name { get; set; }
        public string City { get; set; }

        public string BusinessPartnerName => this.GetBusinessPartnerName();
        public string CompanyNameOrNameNormalized { get; set; }
    }
}
