/*
 * Adds to the synchronization manager contract an export step that reports progress text and
 * returns a SynchronizationResultDetail.
 */
using ralsaLio.Api.Services.Interfaces;
using ralsaLio.Xml;
using System;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.DocumentManagers
{
    public interface IDocumentMphExportManager : IMphSynchronizationManager
    {
        Task<SynchronizationResultDetail> ProcessExportAsync(IProgress<string> progressMessage);
    }
}
