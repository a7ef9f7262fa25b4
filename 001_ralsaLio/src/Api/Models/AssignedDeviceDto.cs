namespace ralsaLio.Api.Models
{
    using ralsaLio.Models;

    /// <summary>
    /// The device that the company is assigned to, with the next sale voucher number it would use.
    /// </summary>
    public class AssignedDeviceDto : IDevice
    {
        public string DeviceManufacturer { get; set; }

        public string DeviceModel { get; set; }

        public string DeviceOs { get; set; }

        public string DeviceOsVersion { get; set; }

        public string SaleVoucherNextDocumentNumber { get; set; }
    }
}
