/*
 * Asynchronously removes grid row entities tied to a document Guid.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.Reports.Tabs
{
    public interface IReportTabPageViewModel
    {
        Task RemoveEntitiesFromGridRowEntityCollection(Guid entityDocumentId);
    }
}
