/*
 * Provides a generic document API service for a document DTO type and its item type. It gets the
 * concrete request DTOs from a resolved IDocumentRequestsFactory, fills in ids, dates and paging,
 * and passes them to the entity helpers of ApiServiceBase. Subclasses only supply the error code
 * the server uses for a deleted document. GetDocument turns that code into an empty document
 * marked IsDeleted.
 */
using ralsaLio.Api.Extensions;
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Documents;
using ralsaLio.Api.Models.Requests.DeleteEntity;
using ralsaLio.Api.Models.Requests.GetDeletedEntities;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Models.Requests.GetEntity;
using ralsaLio.Api.Models.Requests.PutEntity;
using ralsaLio.Api.Services.ApiServices;
using ralsaLio.Api.Services.RequestFactories;
using ralsaLio.Providers;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.DocumentApiServices
{
    public abstract class DocumentApiServiceBase<TDocumentDto, TDocumentItemDto> : ApiServiceBase, IDocumentApiService<TDocumentDto, TDocumentItemDto>
        where TDocumentDto : DocumentDtoBase<TDocumentItemDto>, new()
        where TDocumentItemDto : DocumentItemDtoBase
    {
        private IDocumentRequestsFactory<TDocumentDto, TDocumentItemDto> requestsFactory;
        /// <summary>
        /// Resolved on first use and cached per instance. Each closed generic type resolves its own
        /// factory registration.
        /// </summary>
        public IDocumentRequestsFactory<TDocumentDto, TDocumentItemDto> RequestsFactory => requestsFactory ?? (requestsFactory = ContainerProvider.Resolve<IDocumentRequestsFactory<TDocumentDto, TDocumentItemDto>>());

        /// <summary>
        /// Compared with the MPH exception type in GetDocument to recognize a document deleted on
        /// the server.
        /// </summary>
        public abstract ErrorCode DeletedDocumentErrorCode { get; }

        public Task<MphResponse<TDocumentDto>> SaveDocument(TDocumentDto document, CancellationToken cancellationToken = default) 
        {
            PutEntityRequestDtoBase<TDocumentDto> putRequest = RequestsFactory.CreatePutDocumentRequestDto();
            putRequest.RequestData = document;

            // Errors come back inside the MphResponse rather than as exceptions.
            return SaveEntity(putRequest, cancellationToken);
        }

        public async Task<TDocumentDto> GetDocument(Guid guid, CancellationToken cancellationToken = default)
        {
            // Captured by the handler so that it can supply the result when the send fails.
            TDocumentDto resp = null;

            GetEntityRequestDtoBase<TDocumentDto> getDocumentRequestDto = RequestsFactory.CreateGetDocumentRequestDto();
            getDocumentRequestDto.Guid = guid;

            // Every path that does not throw returns true, so only NotEnoughRights escapes as an
            // exception. Other errors, including non-web ones, end with a null result.
            getDocumentRequestDto.CustomExceptionHandler = exception =>
            {
                if (exception is WebServiceException webServiceException)
                {
                    MphException mphException = webServiceException.GetMphException();
                    if (mphException != null)
                    {
                        if (mphException.ExceptionType == DeletedDocumentErrorCode)
                        {
                            // The new() constraint on TDocumentDto makes this placeholder
                            // possible. Callers detect deletion through IsDeleted rather than
                            // through a null result.
                            TDocumentDto deletedDocument = new TDocumentDto();
                            deletedDocument.IsDeleted = true;
                            resp = deletedDocument;
                        }
                        else if(mphException.ExceptionType == ErrorCode.NotEnoughRights)
                        {
                            throw new NotEnoughRightsException(mphException.Message);
                        }
                        else
                        {
                            resp = null;
                        }
                    }
                }

                return true;
            };

            // A successful send replaces whatever the handler set. When the send returns default
            // on a handled error, the handler's value (such as the deleted marker) is kept.
            resp = await SendRequest((IReturn<TDocumentDto>)getDocumentRequestDto, cancellationToken).ConfigureAwait(false) ?? resp;

            return resp;
        }

        public Task<List<Guid>> GetDeletedDocuments(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default)
        {
            GetDeletedEntitiesRequestDtoBase getDeletedDocumentsRequestDto = RequestsFactory.CreateGetDeletedDocumentsRequestDto();
            getDeletedDocumentsRequestDto.ModifiedDate = modifiedDate;

            // A null modifiedDate is passed to the request as it is.
            return GetDeletedEntities(getDeletedDocumentsRequestDto, cancellationToken);
        }

        public Task<System.Collections.Generic.IEnumerable<TDocumentDto>> GetDocuments(Guid numericalSerieId, DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default)
        {
            GetDocumentsRequestDtoBase<TDocumentDto, TDocumentItemDto> getDocumentsRequestDto = RequestsFactory.CreateGetDocumentsRequestDto();
            getDocumentsRequestDto.ModifiedDate = modifiedDate;
            getDocumentsRequestDto.Take = take;
            getDocumentsRequestDto.Skip = skip;
            // The numerical serie id travels in the request's Guid field, and take and skip page
            // the result. Errors surface as plain exceptions through GetEntities.
            getDocumentsRequestDto.Guid = numericalSerieId;

            return GetEntities(getDocumentsRequestDto, cancellationToken);
        }

        public Task<MphException> DeleteDocument(Guid documentId, CancellationToken cancellationToken = default)
        {
            DeleteEntityRequestDtoBase deleteDocumentRequestDto = RequestsFactory.CreateDeleteDocumentRequestDto();
            deleteDocumentRequestDto.Guid = documentId;

            // Null means the delete succeeded. Otherwise the server's MPH error is returned.
            return DeleteEntity(deleteDocumentRequestDto, cancellationToken);
        }
    }
}
