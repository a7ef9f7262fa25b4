namespace ralsaLio.Api.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// A device of the company with the numerical series it uses. InstallationGuid is the
    /// installation id that the device sends in its request headers.
    /// </summary>
    public class DeviceWithNumericalSeriesDto
    {
        public string InstallationGuid { get; set; }

        public List<DeviceNumericalSerieDto> NumericalSeriesList { get; set; }
    }
}
