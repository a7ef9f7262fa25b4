/*
 * Converts the five DateTime columns of Document to DateTimeOffset by rebuilding the table. Up
 * reads every row through OldDocument, then drops the table and recreates it from the NewDocument
 * mapping. It inserts each row after converting it in the NewDocument constructor, reporting
 * progress throughout. Document holds the columns both shapes share: OldDocument adds the five
 * dates as plain DateTime, and NewDocument adds them as DateTimeOffset. The server and sync dates
 * take the device zone's offset at each date, while the three fiscal dates prefer the offset found
 * in the row's stored response XML.
 */
using System;
using Velsara.Common.Migration;
using SQLite;
using System.Runtime.CompilerServices;
using ralsaLio.Constants;
using System.Linq;
using ralsaLio.Eet;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018082800)]
    class ChangeDocumentDateTimesToDateTimeOffsets : CompanyDatabaseMigrationBase, IProgressableMigration
    {
        private const string DocumentTable = "Document";

        public override void Up()
        {
            // Progress during the single bulk read comes from the time-based helper, which is
            // stopped as soon as the query returns.
            StartTimeBasedProgress(48, 0.01m, TimeSpan.FromSeconds(1));
            var oldDocuments = Connection.Query<OldDocument>($"SELECT * FROM {DocumentTable};");
            StopTimeBasedProgress();

            // Half the progress counts as done once all rows are in memory; the other half is
            // shared out over the inserts.
            SetProgress(0.5m);

            // The rows must be fully read before this drop, since dropping the table discards
            // them. The recreated table takes its columns and types from NewDocument and its base
            // class.
            Connection.DropTable(DocumentTable);
            Connection.CreateTable<NewDocument>();

            // Captured once, so each insert adds an equal share of what remains. At 0.5 with 4
            // documents, each adds (1/4)*(1-0.5)=0.125, reaching 1.0 after the last insert. With
            // no documents the loop body never runs, so Count is never used as a divisor.
            var possibleProgress = this.Progress;

            foreach(var document in oldDocuments)
            {
                // Each Insert writes one row through the NewDocument mapping, so the five dates
                // are saved as DateTimeOffset values.
                Connection.Insert(new NewDocument(document));

                AddProgress((1.0m / (decimal)oldDocuments.Count) * (1 - possibleProgress));
            }
        }

        /// <summary>
        /// Maps to the same Document table name, so CreateTable rebuilds that table with the five
        /// dates declared below as DateTimeOffset.
        /// </summary>
        [TableAttribute(DocumentTable)]
        class NewDocument : Document
        {
            /// <summary>
            /// Backing fields for the five converted dates; they are written only through the
            /// setters, which convert to local time.
            /// </summary>
            private DateTimeOffset? serverModifiedDate;
            private DateTimeOffset? eetSaleDate;
            private DateTimeOffset? eetSendingDate;
            private DateTimeOffset? eetReceivedDate;
            private DateTimeOffset? phSyncDate;

            /// <summary>
            /// Like every date setter here, the conversion to local time keeps the instant but
            /// expresses it in the device's current offset.
            /// </summary>
            public DateTimeOffset? ServerModifiedDate
            {
                get => this.serverModifiedDate;
                set => this.serverModifiedDate = value?.ToLocalTime();
            }

            public DateTimeOffset? EetSaleDate
            {
                get => this.eetSaleDate;
                set => this.eetSaleDate = value?.ToLocalTime();
            }

            public DateTimeOffset? EetSendingDate
            {
                get => this.eetSendingDate;
                set => this.eetSendingDate = value?.ToLocalTime();
            }

            public DateTimeOffset? EetReceivedDate
            {
                get => this.eetReceivedDate;
                set => this.eetReceivedDate = value?.ToLocalTime();
            }

            public DateTimeOffset? PhSyncDate
            {
                get => this.phSyncDate;
                set => this.phSyncDate = value?.ToLocalTime();
            }

            /// <summary>
            /// Copies every shared column unchanged, including Date, which the base setter converts
            /// to local time; only the five dates below need an offset supplied.
            /// </summary>
            public NewDocument(OldDocument oldDocument)
            {
                this.Id = oldDocument.Id;
                this.DocumentNumber = oldDocument.DocumentNumber;
                this.Date = oldDocument.Date;
                this.Text = oldDocument.Text;
                this.PaymentType = oldDocument.PaymentType;
                this.PaymentMethodId = oldDocument.PaymentMethodId;
                this.PaymentExchangeRate = oldDocument.PaymentExchangeRate;
                this.AcceptedAmount = oldDocument.AcceptedAmount;
                this.AcceptedAmountInCzk = oldDocument.AcceptedAmountInCzk;
                this.Note = oldDocument.Note;
                this.InternalNote = oldDocument.InternalNote;
                this.Price = oldDocument.Price;
                this.PriceHigh = oldDocument.PriceHigh;
                this.PriceHighVat = oldDocument.PriceHighVat;
                this.PriceLow = oldDocument.PriceLow;
                this.PriceLowVat = oldDocument.PriceLowVat;
                this.PriceThird = oldDocument.PriceThird;
                this.PriceThirdVat = oldDocument.PriceThirdVat;
                this.TotalPrice = oldDocument.TotalPrice;
                this.BusinessPartnerId = oldDocument.BusinessPartnerId;
                this.CompanyName = oldDocument.CompanyName;
                this.Name = oldDocument.Name;
                this.Division = oldDocument.Division;
                this.City = oldDocument.City;
                this.Street = oldDocument.Street;
                this.Zip = oldDocument.Zip;
                this.Country = oldDocument.Country;
                this.IdentificationNumber = oldDocument.IdentificationNumber;
                this.TaxIdentificationNumber = oldDocument.TaxIdentificationNumber;
                this.Email = oldDocument.Email;
                this.Phone = oldDocument.Phone;
                this.MobilePhone = oldDocument.MobilePhone;
                this.Fax = oldDocument.Fax;
                this.EetCertificateAlias = oldDocument.EetCertificateAlias;
                this.EetBusinessPremisesId = oldDocument.EetBusinessPremisesId;
                this.EetCashRegisterId = oldDocument.EetCashRegisterId;
                this.EetTaxPayerSignatureCode = oldDocument.EetTaxPayerSignatureCode;
                this.EetTaxPayerSecurityCode = oldDocument.EetTaxPayerSecurityCode;
                this.EetFiscalIdentificationCode = oldDocument.EetFiscalIdentificationCode;
                this.EetSaleMode = oldDocument.EetSaleMode;
                this.EetIsVerificationSendingMode = oldDocument.EetIsVerificationSendingMode;
                this.EetErrorCode = oldDocument.EetErrorCode;
                this.EetResponseDetailsData = oldDocument.EetResponseDetailsData;
                this.EetStatus = oldDocument.EetStatus;
                this.EetRequestXml = oldDocument.EetRequestXml;
                this.EetResponseXml = oldDocument.EetResponseXml;
                this.EetCertificateThumbprint = oldDocument.EetCertificateThumbprint;
                this.PhSyncStatus = oldDocument.PhSyncStatus;
                this.PhSyncNote = oldDocument.PhSyncNote;
                this.RoundingDocument = oldDocument.RoundingDocument;
                this.RoundingVat = oldDocument.RoundingVat;
                this.CalculateVat = oldDocument.CalculateVat;
                this.RoundingAmount = oldDocument.RoundingAmount;
                this.Centre = oldDocument.Centre;

                // A null old date skips conversion and stays null in the new row.
                if (oldDocument.ServerModifiedDate.HasValue)
                {
                    // The device zone's offset is looked up for that date itself, so in a zone
                    // with daylight saving a January value and a July value can get different
                    // offsets.
                    this.ServerModifiedDate = new DateTimeOffset(oldDocument.ServerModifiedDate.Value, TimeZoneInfo.Local.GetUtcOffset(oldDocument.ServerModifiedDate.Value));
                }

                if (oldDocument.PhSyncDate.HasValue)
                {
                    this.PhSyncDate = new DateTimeOffset(oldDocument.PhSyncDate.Value, TimeZoneInfo.Local.GetUtcOffset(oldDocument.PhSyncDate.Value));
                }

                // Fiscal dates use the offset from the stored response, so they match the time the
                // response reported; without one, each takes the device's offset at its own date.
                var eetTimeZoneOffset = this.GetEetTimeZoneOffset(oldDocument.EetResponseXml);
                // Example: a stored sale time of 10:00 with a response offset of +01:00 means
                // 09:00 UTC, which the setter then stores on a +02:00 device as 11:00+02:00.
                if (oldDocument.EetSaleDate.HasValue)
                {
                    this.EetSaleDate = new DateTimeOffset(oldDocument.EetSaleDate.Value, eetTimeZoneOffset ?? TimeZoneInfo.Local.GetUtcOffset(oldDocument.EetSaleDate.Value));
                }

                if (oldDocument.EetSendingDate.HasValue)
                {
                    this.EetSendingDate = new DateTimeOffset(oldDocument.EetSendingDate.Value, eetTimeZoneOffset ?? TimeZoneInfo.Local.GetUtcOffset(oldDocument.EetSendingDate.Value));
                }

                if (oldDocument.EetReceivedDate.HasValue)
                {
                    this.EetReceivedDate = new DateTimeOffset(oldDocument.EetReceivedDate.Value, eetTimeZoneOffset ?? TimeZoneInfo.Local.GetUtcOffset(oldDocument.EetReceivedDate.Value));
                }
            }

            /// <summary>
            /// Takes the offset from the first dat_prij or dat_odmit attribute in the response.
            /// Gives null when the response is null, empty, has no such attribute or does not
            /// parse.
            /// </summary>
            private TimeSpan? GetEetTimeZoneOffset(string eetResponse)
            {
                if (!String.IsNullOrEmpty(eetResponse))
                {
                    // The lazy (.*?) stops at the first closing quote, and group 2 holds the
                    // attribute value; dat_prij="2017-03-01T10:15:00+01:00" gives +01:00.
                    var regex = new System.Text.RegularExpressions.Regex("dat_(prij|odmit)=\"(.*?)\"");
                    var match = regex.Match(eetResponse);

                    if (match.Success)
                    {
                        DateTimeOffset parsedDateTimeOffset;
                        // A value without its own offset still parses, taking the device's local
                        // offset, so it yields a TimeSpan rather than null.
                        if (DateTimeOffset.TryParse(match.Groups[2].Value, out parsedDateTimeOffset))
                        {
                            return parsedDateTimeOffset.Offset;
                        }
                    }
                }

                return null;
            }
        }

        // They are all nullable, since it it just for selecting old date
        class OldDocument : Document
        {
            /// <summary>
            /// Read as plain DateTime, these carry no offset; the NewDocument constructor supplies
            /// one for each non-null value and leaves nulls as null.
            /// </summary>
            public DateTime? ServerModifiedDate { get; set; }
            public DateTime? EetSaleDate { get; set; }
            public DateTime? EetSendingDate { get; set; }
            public DateTime? EetReceivedDate { get; set; }
            public DateTime? PhSyncDate { get; set; }
        }

        /// <summary>
        /// Holds the columns common to the old and new shapes. The raw SELECT fills them by name,
        /// and their MaxLength values set the column lengths when CreateTable builds the new table.
        /// </summary>
        class Document
        {
            private DateTimeOffset date;

            [PrimaryKey]
            public Guid Id { get; set; }

            [MaxLength(10)]
            public string DocumentNumber { get; set; }

            /// <summary>
            /// Read as DateTimeOffset in both shapes, so it needs no conversion; the setter
            /// expresses it in the device's local offset.
            /// </summary>
            public DateTimeOffset Date
            {
                get => date;
                set => date = value.ToLocalTime();
            }

            [MaxLength(240)]
            public string Text { get; set; }

            public string PaymentType { get; set; }

            public int? PaymentMethodId { get; set; }

            public decimal PaymentExchangeRate { get; set; }

            public decimal AcceptedAmount { get; set; }

            public decimal AcceptedAmountInCzk { get; set; }

            [MaxLength(240)]
            public string Note { get; set; }

            [MaxLength(240)]
            public string InternalNote { get; set; }

            public decimal Price { get; set; }

            public decimal PriceHigh { get; set; }

            public decimal PriceHighVat { get; set; }

            public decimal PriceLow { get; set; }

            public decimal PriceLowVat { get; set; }

            public decimal PriceThird { get; set; }

            public decimal PriceThirdVat { get; set; }

            public decimal TotalPrice { get; set; }

            public Guid? BusinessPartnerId { get; set; }

            [MaxLength(255)]
            public string CompanyName { get; set; }

            [MaxLength(32)]
            public string Name { get; set; }

            [MaxLength(32)]
            public string Division { get; set; }

            [MaxLength(45)]
            public string City { get; set; }

            [MaxLength(64)]
            public string Street { get; set; }

            [MaxLength(15)]
            public string Zip { get; set; }

            [MaxLength(2)]
            public string Country { get; set; }

            [MaxLength(15)]
            public string IdentificationNumber { get; set; }

            [MaxLength(18)]
            public string TaxIdentificationNumber { get; set; }

            [MaxLength(98)]
            public string Email { get; set; }

            [MaxLength(40)]
            public string Phone { get; set; }

            [MaxLength(24)]
            public string MobilePhone { get; set; }

            [MaxLength(24)]
            public string Fax { get; set; }

            [MaxLength(50)]
            public string EetCertificateAlias { get; set; }

            public int? EetBusinessPremisesId { get; set; }

            [MaxLength(20)]
            public string EetCashRegisterId { get; set; }

            [MaxLength(256)]
            public string EetTaxPayerSignatureCode { get; set; }

            [MaxLength(44)]
            public string EetTaxPayerSecurityCode { get; set; }

            [MaxLength(39)]
            public string EetFiscalIdentificationCode { get; set; }

            public int? EetSaleMode { get; set; }

            public bool? EetIsVerificationSendingMode { get; set; }

            public int? EetErrorCode { get; set; }

            public string EetResponseDetailsData { get; set; }

            public DocumentEetStatusEnum EetStatus { get; set; }

            public string EetRequestXml { get; set; }

            public string EetResponseXml { get; set; }

            public string EetCertificateThumbprint { get; set; }

            public SyncStatusEnum PhSyncStatus { get; set; }

            [MaxLength(255)]
            public string PhSyncNote { get; set; }

            public RoundingDocumentType RoundingDocument { get; set; }

            public RoundingVatType RoundingVat { get; set; }

            public bool CalculateVat { get; set; }

            public decimal RoundingAmount { get; set; }

            public int? Centre { get; set; }
        }
    }
}
