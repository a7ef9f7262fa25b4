/*
 * Narrow entity carrying nothing but an Id and a PhSyncStatus value.
 */
using System;
using ralsaLio.Constants;
using ralsaLio.Models.Interfaces;

namespace ralsaLio.Models.SimpleDocuments
{
    public class DocumentPhSyncStatusHolder : IEntity
    {
        public Guid Id { get; set; }

        public SyncStatusEnum PhSyncStatus { get; set; }
    }
}
