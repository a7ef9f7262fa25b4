/*
 * Declares one generic remote API per document kind, typed by a document DTO and its item DTO. The
 * DTO must derive from DocumentDtoBase of that item type and have a parameterless constructor. It
 * covers fetching one document by guid, paging the documents of one numerical series changed since
 * an optional date, deleted ids, saving and deleting.
 */
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Documents;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.DocumentApiServices
{
    public interface IDocumentApiService<TDocumentDto, TDocumentItemDto>
       where TDocumentDto : DocumentDtoBase<TDocumentItemDto>, new()
       where TDocumentItemDto : DocumentItemDtoBase
    {
        /// <summary>
        /// Per-kind error code that marks a document as deleted.
        /// </summary>
        ErrorCode DeletedDocumentErrorCode { get; }
        Task<TDocumentDto> GetDocument(Guid guid, CancellationToken cancellationToken = default);
        Task<IEnumerable<TDocumentDto>> GetDocuments(Guid numericalSerieId, DateTimeOffset? modifiedDate,
            int? take, int? skip, CancellationToken cancellationToken = default);
        Task<List<Guid>> GetDeletedDocuments(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default);
        Task<MphResponse<TDocumentDto>> SaveDocument(TDocumentDto document, CancellationToken cancellationToken = default);
        Task<MphException> DeleteDocument(Guid documentId, CancellationToken cancellationToken = default);
    }
}
