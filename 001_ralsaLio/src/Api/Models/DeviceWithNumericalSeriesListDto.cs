namespace ralsaLio.Api.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// The answer of the devices-with-numerical-series route: one entry per device.
    /// </summary>
    public class DeviceWithNumericalSeriesListDto : List<DeviceWithNumericalSeriesDto>
    {
    }
}
