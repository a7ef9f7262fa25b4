/*
 * Declares the abstract contract that builds request DTOs for one document type. A derived factory
 * supplies the requests to read one document, read a list, read deleted ones, store one and delete
 * one. The generic constraints tie the document DTO to its item DTO type, so the get, list and put
 * requests of one factory always refer to the same document kind.
 */
using ralsaLio.Api.Models.Documents;
using ralsaLio.Api.Models.Requests.DeleteEntity;
using ralsaLio.Api.Models.Requests.GetDeletedEntities;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Models.Requests.GetEntity;
using ralsaLio.Api.Models.Requests.PutEntity;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Api.Services.RequestFactories
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public abstract class DocumentRequestsFactoryBase<TDocumentDto, TDocumentItemDto> : IDocumentRequestsFactory<TDocumentDto, TDocumentItemDto>
        where TDocumentDto : DocumentDtoBase<TDocumentItemDto>
        where TDocumentItemDto : DocumentItemDtoBase
    {
        public abstract GetEntityRequestDtoBase<TDocumentDto> CreateGetDocumentRequestDto();

        public abstract GetDocumentsRequestDtoBase<TDocumentDto, TDocumentItemDto> CreateGetDocumentsRequestDto();

        public abstract GetDeletedEntitiesRequestDtoBase CreateGetDeletedDocumentsRequestDto();

        public abstract PutEntityRequestDtoBase<TDocumentDto> CreatePutDocumentRequestDto();

        public abstract DeleteEntityRequestDtoBase CreateDeleteDocumentRequestDto();
    }
}
