/*
 * Keeps a device Guid stored as an application property and cached in memory. Initialize must run
 * before GetPhDeviceId, which throws InvalidOperationException until a value is cached. Initialize
 * either reuses the stored value or generates, saves and caches a new one. SetPhDeviceId saves
 * before it caches, so a failed save leaves the cached value as it was.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.AppProperties;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.DeviceId
{
    [IocRegisterIncludingInterfacesAsSingleton]
    class PhDeviceIdService : IPhDeviceIdService
    {
        private const string AppPropertyKey = "PhDeviceId";

        private Guid? PhDeviceId { get; set; }

        public Guid GetPhDeviceId()
        {
            if (PhDeviceId == null)
            {
                throw new InvalidOperationException("Service is not initialized.");
            }

            return PhDeviceId.Value;
        }

        public async Task SetPhDeviceId(Guid phDeviceId)
        {
            await ApplicationProperty.SavePropertyValueAsync(AppPropertyKey, phDeviceId);
            PhDeviceId = phDeviceId;
        }

        public async Task Initialize()
        {
            var currentPhDeviceId = ApplicationProperty.GetPropertyValue<Guid>(AppPropertyKey);

            if (currentPhDeviceId != null)
            {
                PhDeviceId = currentPhDeviceId;
                return;
            }

            var newPhDeviceId = Guid.NewGuid();
            await ApplicationProperty.SavePropertyValueAsync(AppPropertyKey, newPhDeviceId);
            PhDeviceId = newPhDeviceId;
        }
    }
}
