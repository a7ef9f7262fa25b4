/*
 * Minimal document contract: an Id entity with settable EET status and sync status.
 */
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Models.Interfaces;

namespace ralsaLio.Models.Documents
{
    public interface IDocumentBase : IEntity
    {
        DocumentEetStatusEnum EetStatus { get; set; }
        SyncStatusEnum PhSyncStatus { get; set; }
    }
}
