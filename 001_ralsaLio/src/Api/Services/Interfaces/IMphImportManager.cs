/*
 * Import step that reports progress text and returns a SynchronizationResultDetail; the
 * IDocumentMphImportManager variant returns a plain Task.
 */
using ralsaLio.Xml;
using System;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.Interfaces
{
    public interface IMphImportManager : IMphSynchronizationManager
    {
        Task<SynchronizationResultDetail> ProcessImportAsync(IProgress<string> progressMessage);
    }
}
