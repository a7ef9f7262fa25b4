/*
 * Initialize receives synchronization info and a company string, and a cancellable asynchronous
 * assignment check returns a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Models;

namespace ralsaLio.Api.Services
{
	public interface IDeviceAssignmentService
	{
		void Initialize(SynchronizationInfo synchronizationInfo, string company);

		Task<bool> CheckCurrentDeviceAssignmentAndTryAssignIfNeeded(
			CancellationToken cancellationToken = default);
	}
}
