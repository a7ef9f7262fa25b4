/*
 * Minimal item contract exposing only a settable template-deleted flag.
 */
namespace ralsaLio.Models.Documents
{
    public interface IDocumentItemBase
    {
        bool IsItemTemplateDeleted { get; set; }
    }
}
