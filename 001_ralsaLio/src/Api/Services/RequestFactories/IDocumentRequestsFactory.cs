/*
 * Creates the request DTOs for one document kind: get one, get a list, get deleted ids, put and
 * delete. Only the get-one, list and put requests are typed by the document DTO. The deleted-ids
 * and delete requests use untyped base classes. The list request is also typed by the item DTO.
 */
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Requests.DeleteEntity;
using ralsaLio.Api.Models.Requests.GetDeletedEntities;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Models.Requests.GetEntity;
using ralsaLio.Api.Models.Requests.PutEntity;
using ralsaLio.Api.Models.Documents;

namespace ralsaLio.Api.Services.RequestFactories
{
    public interface IDocumentRequestsFactory<TDocumentDto, TDocumentItemDto>
        where TDocumentDto : DocumentDtoBase<TDocumentItemDto>
        where TDocumentItemDto : DocumentItemDtoBase
    {
        GetEntityRequestDtoBase<TDocumentDto> CreateGetDocumentRequestDto();
        GetDocumentsRequestDtoBase<TDocumentDto, TDocumentItemDto> CreateGetDocumentsRequestDto();
        GetDeletedEntitiesRequestDtoBase CreateGetDeletedDocumentsRequestDto();
        PutEntityRequestDtoBase<TDocumentDto> CreatePutDocumentRequestDto();
        DeleteEntityRequestDtoBase CreateDeleteDocumentRequestDto();
    }
}
