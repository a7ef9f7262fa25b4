/*
 * GET request for the company's invoicing details, returned as CompanyInvoicingDto.
 */
namespace ralsaLio.Api.Models.Requests.Company
{
    using ServiceStack;

    [Route("/company/invoicing")]
    public class GetCompanyInvoicingRequestDto : IReturn<CompanyInvoicingDto>, IGet
    {
    }
}
