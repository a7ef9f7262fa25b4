/*
 * Rebuilds the Document table so that five date columns hold DateTimeOffset values instead of
 * DateTime. Up reads every row into OldDocument objects, drops the table, recreates it from
 * NewDocument's properties and inserts one NewDocument per old row. Both classes inherit the
 * shared columns from Document. NewDocument's constructor copies those columns and turns each old
 * DateTime into a DateTimeOffset, taking the offset from the stored EET response or from the
 * device's zone. Progress is time-based during the read and per inserted row afterwards.
 */
using ralsaLio.Constants;
using ralsaLio.Eet;
using SQLite;
using Velsara.Common.Migration;
using System;
using System.Text.RegularExpressions;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2018082800)]
    internal class ChangeDocumentDateTimesToDateTimeOffsets : DatabaseMigrationBase, IProgressableMigration
    {
        private const string DocumentTable = "Document";

        public override void Up()
        {
            // Time-based progress covers the single Query call, which has no per-row steps; after
            // it, progress is set to 0.5 so the inserts fill the second half.
            StartTimeBasedProgress(48, 0.01m, TimeSpan.FromSeconds(1));
            // All rows must be in memory before DropTable below, because dropping the table
            // deletes them.
            var oldDocuments = Connection.Query<OldDocument>($"SELECT * FROM {DocumentTable};");
            StopTimeBasedProgress();
            SetProgress(0.5m);

            // CreateTable builds the new columns from NewDocument's public properties, including
            // those inherited from Document, under the table name given by its Table attribute.
            Connection.DropTable(DocumentTable);
            Connection.CreateTable<NewDocument>();

            // Each row adds an equal share of the remaining progress. For example, starting from
            // 0.5 with 200 rows, every insert adds 0.0025 and the last one reaches 1. An empty
            // table skips the loop, so the division by Count never runs.
            var initialProgress = Progress;

            foreach (var oldDocument in oldDocuments)
            {
                // Insert writes the row from NewDocument's mapped properties, so only columns that
                // have a property here are carried into the new table.
                Connection.Insert(new NewDocument(oldDocument));
                AddProgress(1m / oldDocuments.Count * (1m - initialProgress));
            }
        }

        /// <summary>
        /// Schema used to recreate Document. It adds the five date properties as DateTimeOffset?,
        /// and each setter converts a value to the device's local offset and keeps null as null.
        /// </summary>
        [Table(DocumentTable)]
        class NewDocument : Document
        {
            /// <summary>
            /// These backing fields start null, so a date the constructor skips stays null in the
            /// inserted row.
            /// </summary>
            private DateTimeOffset? serverModifiedDate;
            private DateTimeOffset? eetSaleDate;
            private DateTimeOffset? eetSendingDate;
            private DateTimeOffset? eetReceivedDate;
            private DateTimeOffset? phSyncDate;

            /// <summary>
            /// ToLocalTime keeps the same instant but expresses it with the device zone's offset
            /// for that instant.
            /// </summary>
            public DateTimeOffset? ServerModifiedDate
            {
                get => serverModifiedDate;
                set
                {
                    if (value.HasValue)
                    {
                        serverModifiedDate = value.Value.ToLocalTime();
                    }
                    else
                    {
                        serverModifiedDate = null;
                    }
                }
            }

            public DateTimeOffset? EetSaleDate
            {
                get => eetSaleDate;
                set
                {
                    if (value.HasValue)
                    {
                        eetSaleDate = value.Value.ToLocalTime();
                    }
                    else
                    {
                        eetSaleDate = null;
                    }
                }
            }

            public DateTimeOffset? EetSendingDate
            {
                get => eetSendingDate;
                set
                {
                    if (value.HasValue)
                    {
                        eetSendingDate = value.Value.ToLocalTime();
                    }
                    else
                    {
                        eetSendingDate = null;
                    }
                }
            }

            public DateTimeOffset? EetReceivedDate
            {
                get => eetReceivedDate;
                set
                {
                    if (value.HasValue)
                    {
                        eetReceivedDate = value.Value.ToLocalTime();
                    }
                    else
                    {
                        eetReceivedDate = null;
                    }
                }
            }

            public DateTimeOffset? PhSyncDate
            {
                get => phSyncDate;
                set
                {
                    if (value.HasValue)
                    {
                        phSyncDate = value.Value.ToLocalTime();
                    }
                    else
                    {
                        phSyncDate = null;
                    }
                }
            }

            /// <summary>
            /// Copies every shared column, then converts each non-null old date; null dates are
            /// left unset. Date passes through the inherited setter, which converts it to local
            /// time.
            /// </summary>
            public NewDocument(OldDocument oldDocument)
            {
                Id = oldDocument.Id;
                DocumentNumber = oldDocument.DocumentNumber;
                Date = oldDocument.Date;
                Text = oldDocument.Text;
                PaymentType = oldDocument.PaymentType;
                PaymentMethodId = oldDocument.PaymentMethodId;
                PaymentExchangeRate = oldDocument.PaymentExchangeRate;
                AcceptedAmount = oldDocument.AcceptedAmount;
                AcceptedAmountInCzk = oldDocument.AcceptedAmountInCzk;
                Note = oldDocument.Note;
                InternalNote = oldDocument.InternalNote;
                Price = oldDocument.Price;
                PriceHigh = oldDocument.PriceHigh;
                PriceHighVat = oldDocument.PriceHighVat;
                PriceLow = oldDocument.PriceLow;
                PriceLowVat = oldDocument.PriceLowVat;
                PriceThird = oldDocument.PriceThird;
                PriceThirdVat = oldDocument.PriceThirdVat;
                TotalPrice = oldDocument.TotalPrice;
                BusinessPartnerId = oldDocument.BusinessPartnerId;
                CompanyName = oldDocument.CompanyName;
                Name = oldDocument.Name;
                Division = oldDocument.Division;
                City = oldDocument.City;
                Street = oldDocument.Street;
                Zip = oldDocument.Zip;
                Country = oldDocument.Country;
                IdentificationNumber = oldDocument.IdentificationNumber;
                TaxIdentificationNumber = oldDocument.TaxIdentificationNumber;
                Email = oldDocument.Email;
                Phone = oldDocument.Phone;
                MobilePhone = oldDocument.MobilePhone;
                Fax = oldDocument.Fax;
                EetCertificateAlias = oldDocument.EetCertificateAlias;
                EetBusinessPremisesId = oldDocument.EetBusinessPremisesId;
                EetCashRegisterId = oldDocument.EetCashRegisterId;
                EetTaxPayerSignatureCode = oldDocument.EetTaxPayerSignatureCode;
                EetTaxPayerSecurityCode = oldDocument.EetTaxPayerSecurityCode;
                EetFiscalIdentificationCode = oldDocument.EetFiscalIdentificationCode;
                EetSaleMode = oldDocument.EetSaleMode;
                EetIsVerificationSendingMode = oldDocument.EetIsVerificationSendingMode;
                EetErrorCode = oldDocument.EetErrorCode;
                EetResponseDetailsData = oldDocument.EetResponseDetailsData;
                EetStatus = oldDocument.EetStatus;
                EetRequestXml = oldDocument.EetRequestXml;
                EetResponseXml = oldDocument.EetResponseXml;
                EetCertificateThumbprint = oldDocument.EetCertificateThumbprint;
                PhSyncStatus = oldDocument.PhSyncStatus;
                PhSyncNote = oldDocument.PhSyncNote;
                RoundingDocument = oldDocument.RoundingDocument;
                RoundingVat = oldDocument.RoundingVat;
                CalculateVat = oldDocument.CalculateVat;
                RoundingAmount = oldDocument.RoundingAmount;
                Centre = oldDocument.Centre;

                // The offset is the local zone's offset at that value's own date, so daylight
                // saving is respected. For example, with +1:00 in winter and +2:00 in summer, a
                // summer value gets +2:00.
                if (oldDocument.ServerModifiedDate != null)
                {
                    ServerModifiedDate = new DateTimeOffset(oldDocument.ServerModifiedDate.Value, TimeZoneInfo.Local.GetUtcOffset(oldDocument.ServerModifiedDate.Value));
                }

                // Same conversion as ServerModifiedDate: the device zone's offset at the value's
                // own date.
                if (oldDocument.PhSyncDate != null)
                {
                    PhSyncDate = new DateTimeOffset(oldDocument.PhSyncDate.Value, TimeZoneInfo.Local.GetUtcOffset(oldDocument.PhSyncDate.Value));
                }

                // Sale, sending and received dates take the offset found in the stored tax
                // authority response; without one, each takes the device's offset at its own date.
                var eetResponseTimeZoneOffset = GetEetTimeZoneOffset(oldDocument.EetResponseXml);

                if (oldDocument.EetSaleDate != null)
                {
                    EetSaleDate = new DateTimeOffset(oldDocument.EetSaleDate.Value, eetResponseTimeZoneOffset ?? TimeZoneInfo.Local.GetUtcOffset(oldDocument.EetSaleDate.Value));
                }

                if (oldDocument.EetSendingDate != null)
                {
                    EetSendingDate = new DateTimeOffset(oldDocument.EetSendingDate.Value, eetResponseTimeZoneOffset ?? TimeZoneInfo.Local.GetUtcOffset(oldDocument.EetSendingDate.Value));
                }

                if (oldDocument.EetReceivedDate != null)
                {
                    EetReceivedDate = new DateTimeOffset(oldDocument.EetReceivedDate.Value, eetResponseTimeZoneOffset ?? TimeZoneInfo.Local.GetUtcOffset(oldDocument.EetReceivedDate.Value));
                }
            }

            /// <summary>
            /// Returns the offset of the first dat_prij or dat_odmit attribute in the response, or
            /// null with no response, no match or an unparsable value.
            /// </summary>
            TimeSpan? GetEetTimeZoneOffset(string eetResponse)
            {
                if (!String.IsNullOrEmpty(eetResponse))
                {
                    // Group 1 is the prij or odmit alternative and group 2 the quoted value; the
                    // lazy (.*?) stops at the first closing quote. A value ending in +01:00 yields
                    // an offset of one hour.
                    var datePatternRegex = new Regex("dat_(prij|odmit)=\"(.*?)\"");
                    var datePatternMatch = datePatternRegex.Match(eetResponse);

                    if (datePatternMatch.Success && DateTimeOffset.TryParse(datePatternMatch.Groups[2].Value, out var eetResponseDateTime))
                    {
                        return eetResponseDateTime.Offset;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Read-side shape of the old table, with the five dates as plain DateTime? so Query can
        /// load the existing values. It has no Table attribute because it is used only with the
        /// explicit SELECT in Up.
        /// </summary>
        class OldDocument : Document
        {
            public DateTime? ServerModifiedDate { get; set; }
            public DateTime? EetSaleDate { get; set; }
            public DateTime? EetSendingDate { get; set; }
            public DateTime? EetReceivedDate { get; set; }
            public DateTime? PhSyncDate { get; set; }
        }

        /// <summary>
        /// Columns common to the old and new shapes; the MaxLength values become varchar lengths
        /// when CreateTable builds the new table.
        /// </summary>
        class Document
        {
            private DateTimeOffset date;

            [PrimaryKey]
            public Guid Id { get; set; }
            
            [MaxLength(10)]
            public string DocumentNumber { get; set; }
            
            /// <summary>
            /// The setter converts every assigned value to local time, so the copy in NewDocument's
            /// constructor also normalizes Date.
            /// </summary>
            public DateTimeOffset Date 
            {
                get => date;
                set 
                {
                    this.date = value.ToLocalTime();
                }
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
            /// <summary>
            /// This response text is what GetEetTimeZoneOffset parses for the EET date offset.
            /// </summary>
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
