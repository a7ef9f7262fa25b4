/*
 * App property service that can also save a document EET status asynchronously.
 */
using ralsaLio.Eet;
using System.Threading.Tasks;

namespace ralsaLio.AppProperties
{
    public interface IDocumentAppPropertiesService : IAppPropertiesService
    {
        Task SaveEetStatusToAppPropertyAsync(DocumentEetStatusEnum eetStatus);
    }
}
