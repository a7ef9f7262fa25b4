namespace ralsaLio.Api.Models
{
    /// <summary>
    /// Whether this device is the company's assigned one. AssignedDeviceDto is null when no device
    /// is assigned yet; DeviceAssignmentLimitsDto tells how often the assignment may move.
    /// </summary>
    public class CurrentDeviceAssignmentCheckResultDto
    {
        public bool IsDeviceAssigned { get; set; }

        public AssignedDeviceDto AssignedDeviceDto { get; set; }

        public RepetitionIntervalInfoDto DeviceAssignmentLimitsDto { get; set; }
    }
}
