/*
 * Lets a request carry an exception handler that returns bool, plus a read-only flag for the
 * device guid mismatch error.
 */
using System;

namespace ralsaLio.Api.Models.Requests.Interfaces
{
	public interface ICustomExceptionHandlerSupport
	{
		Func<Exception, bool> CustomExceptionHandler { get; set; }
		bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError { get; }
	}
}
