/*
 * Picks a display name for a business partner by preferring CompanyName and falling back to Name.
 */
namespace ralsaLio.Models.Documents.Extensions
{
    public static class BusinessPartnerSupportExtensions
    {
        public static string GetBusinessPartnerName(this IBusinessPartnerSupport document)
        {
            if(!string.IsNullOrWhiteSpace(document.CompanyName))
            {
                return document.CompanyName;
            }
            return document.Name;
        }
    }
}
