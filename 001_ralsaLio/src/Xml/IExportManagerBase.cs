/*
 * Processes a server export of an entity list with synchronization info, reporting progress
 * strings and returning a result detail.
 */
using ralsaLio.Models;
using System.Threading.Tasks;

namespace ralsaLio.Xml
{
    public interface IExportManagerBase<TEntity>
    where TEntity : EntityBase, new()
    {
        Task<SynchronizationResultDetail> ProcessServerExportAsync(SynchronizationInfo synchronizationInfo, System.Collections.Generic.List<TEntity> entityList, System.IProgress<string> progressMessage);
    }
}
