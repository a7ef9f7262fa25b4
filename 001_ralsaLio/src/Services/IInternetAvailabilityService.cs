/*
 * Offers one synchronous check of whether the device is online.
 */
namespace ralsaLio.Services
{
    public interface IInternetAvailabilityService
    {
        bool IsOnline();
    }
}
