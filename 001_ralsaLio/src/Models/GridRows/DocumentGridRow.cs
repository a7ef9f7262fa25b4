/*
 * Display row for one document in the document report, filled from a DocumentReportGridRowEntity
 * by the constructor. Its status properties raise change notifications, so a bound view can
 * refresh them after the row is shown. GetAmountForTotalAmountCalculation supplies the signed
 * amount used for totals.
 */
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Utils.Extensions;
using Velsara.Common.Constants.Enums;
using Velsara.Terminals.Enums;
using System;

namespace ralsaLio.Models.GridRows
{
    public class DocumentGridRow : GridRowBase, Documents.IDocumentBase, Documents.IBusinessPartnerSupport
    {
        private DateTimeOffset date;
        private bool isBusy;
        private DocumentEetStatusEnum eetStatus;
        private SyncStatusEnum phSyncStatus;
        private PaymentTerminalStatusEnum paymentTerminalStatus;
        private DocumentTypeEnum documentType;

        public string DocumentNumber { get; set; }

        /// <summary>
        /// Every assignment, the constructor's included, passes through the inherited
        /// GetLocalTimeFromUtcDatabaseTime before being stored.
        /// </summary>
        public DateTimeOffset Date { get => date; set => date = GetLocalTimeFromUtcDatabaseTime(value); }

        /// <summary>
        /// Computed on each read by an extension method on this row; no value is cached.
        /// </summary>
        public string BusinessPartnerName => this.GetBusinessPartnerName();

        public string DateAsText => Date.ToString("dd.MM.yyyy");

        /// <summary>
        /// The N format uses the current culture with two decimals, so 1234.5 shows as 1,234.50 Kč
        /// under an English culture.
        /// </summary>
        public string TotalPriceFormatted => $"{Amount.ToString("N")} Kč";

        public string CompanyName { get; set; }
        
        public string Name { get; set; }
        
        public bool IsBusy
        {
            get => this.isBusy;
            // Raises IsBusy on every set, even when the value is unchanged; EetStatus and
            // PhSyncStatus behave the same way.
            set
            {
                this.isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public DocumentEetStatusEnum EetStatus
        {
            get => this.eetStatus;
            set
            {
                this.eetStatus = value;
                OnPropertyChanged("EetStatus");
            }
        }

        public SyncStatusEnum PhSyncStatus
        {
            get => this.phSyncStatus;
            set
            {
                this.phSyncStatus = value;
                OnPropertyChanged("PhSyncStatus");
            }
        }

        public PaymentTerminalStatusEnum PaymentTerminalStatus
        {
            get => this.paymentTerminalStatus;
            // Unlike the three properties above, this one and DocumentType notify only when the
            // value actually changes.
            set
            {
                if (this.paymentTerminalStatus != value)
                {
                    this.paymentTerminalStatus = value;
                    OnPropertyChanged("PaymentTerminalStatus");
                }
            }
        }

        public DocumentTypeEnum DocumentType
        {
            get => this.documentType;
            set
            {
                if (this.documentType == value)
                {
                    return;
                }

                this.documentType = value;
                OnPropertyChanged(nameof(this.DocumentType));
            }
        }

        public DocumentGridRow()
        {
        }

        public DocumentGridRow(DocumentReportGridRowEntity documentReportGridRowEntity)
        {
            // Id takes the entity's DocumentId rather than the entity's own Id.
            Id = documentReportGridRowEntity.DocumentId;
            DocumentNumber = documentReportGridRowEntity.DocumentNumber;
            Date = documentReportGridRowEntity.Date;
            Amount = documentReportGridRowEntity.TotalPrice;
            Name = documentReportGridRowEntity.Name;
            CompanyName = documentReportGridRowEntity.CompanyName;
            DocumentType = documentReportGridRowEntity.DocumentType;
        }

        public override decimal GetAmountForTotalAmountCalculation()
        {
            // Adjustment documents count negatively: an Amount of 150 contributes -150 to a total,
            // while every other type contributes Amount as is.
            if (DocumentType == DocumentTypeEnum.Adjustment)
            {
                return -Amount;
            }
            else
            {
                return Amount;
            }
        }
    }
}
