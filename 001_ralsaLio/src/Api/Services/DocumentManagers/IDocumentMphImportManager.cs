/*
 * Adds a document import step that reports progress text, plus the count of deleted documents
 * exposed by the manager.
 */
using ralsaLio.Api.Services.Interfaces;
using System;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.DocumentManagers
{
    public interface IDocumentMphImportManager : IMphSynchronizationManager
    {
        Task ProcessImportAsync(IProgress<string> progressMessage);

        int DeletedDocumentsCount { get; }
    }
}
