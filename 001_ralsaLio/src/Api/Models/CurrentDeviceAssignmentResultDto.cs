namespace ralsaLio.Api.Models
{
    /// <summary>
    /// The outcome of assigning the company to this device.
    /// </summary>
    public class CurrentDeviceAssignmentResultDto
    {
        public CurrentDeviceAssignmentStatusEnum Status { get; set; }
    }
}
