/*
 * GET request that returns the company's record counts per agenda.
 */
namespace ralsaLio.Api.Models.Requests.Company
{
    using ServiceStack;

    [Route("/company/recordcountsbyagenda")]
    public class GetRecordCountsByAgendaRequestDto : IReturn<RecordCountsByAgendaDto>, IGet
    {
    }
}
