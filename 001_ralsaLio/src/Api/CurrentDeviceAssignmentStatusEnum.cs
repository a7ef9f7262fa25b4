/*
 * Outcomes of assigning the current device: three error kinds and two success states.
 */
namespace ralsaLio.Api
{
	public enum CurrentDeviceAssignmentStatusEnum
	{
		Error,
		ErrorDeviceNotFound,
		ErrorTransferLimitExceeded,
		SuccessfullyAssigned,
		AlreadyAssigned
	}
}
