/*
 * POST request that assigns the current device to the company and returns the assignment result,
 * optionally asking for numerical series transfer.
 */
namespace ralsaLio.Api.Models.Requests.Company
{
    using ServiceStack;

    [Route("/company/assigncurrentdevice")]
    public class AssignCurrentDeviceRequestDto : IReturn<CurrentDeviceAssignmentResultDto>, IPost
    {
        public bool IsNumericalSeriesTransferRequested { get; set; }
    }
}
