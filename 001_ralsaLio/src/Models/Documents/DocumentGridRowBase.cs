/*
 * Lighter list-row view of a document that holds only what a grid shows and formats its date and
 * total as text. The partner name comes from the same GetBusinessPartnerName extension that
 * DocumentBase uses.
 */
using ralsaLio.Constants;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Interfaces;
using System;

namespace ralsaLio.Models.Documents
{
    public abstract class DocumentGridRowBase : EntityBase, IBusinessPartnerSupport
    {
        private DateTimeOffset date;
        private SyncStatusEnum phSyncStatus;

        public string DocumentNumber { get; set; }

        /// <summary>
        /// Server time of Date must be UTC
        /// </summary>
        public DateTimeOffset Date
        {
            get { return date; }
            set { date = GetLocalTimeFromUtcDatabaseTime(value); }
        }

        public string DateAsText
        {
            get
            {
                // The dots are literal and day and month are zero padded, so the text keeps this
                // shape in every culture.
                return Date.ToString("dd.MM.yyyy");
            }
        }

        public string TotalPriceFormatted
        {
            // "N" uses the current culture's group separator and two decimals, so 1234.5 gives
            // "1,234.50 Kč" under an English culture.
            get { return TotalPrice.ToString("N") + " Kč"; }
        }

        public decimal TotalPrice { get; set; }

        public string BusinessPartnerName => this.GetBusinessPartnerName();

        public string CompanyName { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Sync Status
        /// </summary>
        public SyncStatusEnum PhSyncStatus
        {
            get { return phSyncStatus; }
            set
            {
                phSyncStatus = value;
                OnPropertyChanged(nameof(PhSyncStatus));
            }
        }
    }
}
