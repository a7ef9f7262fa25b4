/*
 * Paged GET request listing the company's bank accounts as BankAccountDto items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;

    [Route("/company/bankaccount")]
    public class GetBankAccountsRequestDto : GetEntitiesRequestDtoBase<BankAccountDto>
    {
    }
}
