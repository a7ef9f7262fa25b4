/*
 * Internal GET request to /account/company/grid that returns the company list as grid rows.
 */
namespace ralsaLio.Api.Models.Requests.Account
{
    using System.Collections.Generic;
    using ServiceStack;

    [Route("/account/company/grid")]
    internal class GetCompanyListRequestDto : IReturn<List<CompanyGridRowDto>>, IGet
    {
    }
}
