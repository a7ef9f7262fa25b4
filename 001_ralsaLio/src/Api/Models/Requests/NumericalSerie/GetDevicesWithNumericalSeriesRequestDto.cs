/*
 * GET request for the list of devices together with their numerical series.
 */
namespace ralsaLio.Api.Models.Requests.NumericalSerie
{
    using ServiceStack;

    [Route("/numericalserie/deviceswithnumericalseries")]
    public class GetDevicesWithNumericalSeriesRequestDto : IReturn<DeviceWithNumericalSeriesListDto>, IGet
    {
    }
}
