/*
 * Conversion contract between a document with items and its DTO with item DTOs, each type needing
 * a parameterless constructor. The reverse conversions take the original document, and one
 * overload adds a flag that skips comparing with it.
 */
using ralsaLio.Api.Models.Documents;
using ralsaLio.Models.Documents;

namespace ralsaLio.Api.Factories.Documents
{
	public interface IMphDocumentFactory<TDocument, TDocumentItem, TDocumentDto, TDocumentItemDto> 
		where TDocument : DocumentBase<TDocumentItem>, new()
		where TDocumentItem : DocumentItemBase, new()
		where TDocumentDto : DocumentDtoBase<TDocumentItemDto>, new()
		where TDocumentItemDto : DocumentItemDtoBase, new()
	{
		TDocumentDto ConvertDocumentToDto(TDocument document);
		
		TDocument ConvertDtoToDocument(TDocument originalDocument, TDocumentDto dto);
		
		TDocument ConvertDtoToDocument(TDocument originalDocument, TDocumentDto dto, bool skipComparisonWithOriginal);
	}
}
