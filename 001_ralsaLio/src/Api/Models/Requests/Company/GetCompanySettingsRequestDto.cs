/*
 * GET request returning the company's settings as a CompanySettingsDto.
 */
namespace ralsaLio.Api.Models.Requests.Company
{
    using ServiceStack;

    [Route("/company/companysettings")]
    public class GetCompanySettingsRequestDto : IReturn<CompanySettingsDto>, IGet
    {
    }
}
