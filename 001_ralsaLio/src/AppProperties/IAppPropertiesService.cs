/*
 * Contract for services whose one operation clears stored app properties asynchronously.
 */
using System.Threading.Tasks;

namespace ralsaLio.AppProperties
{
    public interface IAppPropertiesService
    {
        Task ClearAppPropertiesAsync();
    }
}
