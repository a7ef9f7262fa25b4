namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// One numerical series used by a device, as listed under that device. DocumentType holds the
    /// NumericalSeriesDocumentType value as a number.
    /// </summary>
    public class DeviceNumericalSerieDto
    {
        public int DocumentType { get; set; }

        public int DeviceOrder { get; set; }

        public int UserOrder { get; set; }

        public DateTimeOffset ValidFrom { get; set; }

        public DateTimeOffset ValidTo { get; set; }

        public int DocumentNumberOrder { get; set; }
    }
}
