/*
 * Business partner naming: a read-only BusinessPartnerName plus settable CompanyName and Name.
 */
namespace ralsaLio.Models.Documents
{
    public interface IBusinessPartnerSupport
    {
        string BusinessPartnerName { get; }

        string CompanyName { get; set; }

        string Name { get; set; }
    }
}
