/*
 * Base for paged document list requests; Guid binds from the {guid} route segment, which the
 * subclasses' routes use for a document numerical series.
 */
using System;
using ralsaLio.Api.Models.Documents;

namespace ralsaLio.Api.Models.Requests.GetEntities
{
    public abstract class GetDocumentsRequestDtoBase<TDocumentDto, TDocumentItemDto> : GetEntitiesRequestDtoBase<TDocumentDto> 
        where TDocumentDto : DocumentDtoBase<TDocumentItemDto> where TDocumentItemDto : DocumentItemDtoBase
    {
        public Guid Guid { get; set; }
    }
}
