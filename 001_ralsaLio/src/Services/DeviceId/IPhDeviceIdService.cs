/*
 * Reads, stores and initializes a Guid device identifier; storing and initializing are
 * asynchronous.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Services.DeviceId
{
    public interface IPhDeviceIdService
    {
        Guid GetPhDeviceId();

        Task SetPhDeviceId(Guid phDeviceId);

        Task Initialize();
    }
}
