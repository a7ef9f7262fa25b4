/*
 * Holds one business partner as a row of the BusinessPartner table, marked for the company
 * database and counted under the BusinessPartner record-count agenda type. The identification and
 * address fields raise OnPropertyChanged through EntityBase when their value changes. The
 * remaining fields are plain properties. ServerModifiedDate is converted to local time on every
 * assignment. Equals compares a fixed set of text fields, so two partner records can be checked
 * for the same content.
 */
using System;
using ralsaLio.Api;
using ralsaLio.Api.Attributes;
using ralsaLio.Database.Attributes;
using Newtonsoft.Json;
using SQLite;
using Velsara.Common.Extensions;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(nameof(BusinessPartner))]
    [RecordCountAgendaType(RecordCountAgendaType.BusinessPartner)]
    public class BusinessPartner : EntityBase, IPhSync, IEquatable<BusinessPartner>
    {
        public int PhId { get; set; }

        /// <summary>
        /// Backing field. This setter and those of the other notifying fields compare with ordinal,
        /// case-sensitive string ==. They raise OnPropertyChanged only when the value really
        /// differs, so assigning the same text again notifies nobody.
        /// </summary>
        private string identificationNumber;
        [MaxLength(15)]
        public string IdentificationNumber
        {
            get => identificationNumber;
            set
            {
                if (identificationNumber != value)
                {
                    identificationNumber = value;
                    OnPropertyChanged(nameof(IdentificationNumber));
                }
            }
        }

        private string taxIdentificationNumber;
        [MaxLength(18)]
        public string TaxIdentificationNumber
        {
            get => taxIdentificationNumber;
            set
            {
                if (taxIdentificationNumber != value)
                {
                    taxIdentificationNumber = value;
                    OnPropertyChanged(nameof(TaxIdentificationNumber));
                }
            }
        }

        private string companyName;
        [MaxLength(255)]
        public string CompanyName
        {
            get => companyName;
            set
            {
                if (companyName != value)
                {
                    companyName = value;
                    OnPropertyChanged(nameof(CompanyName));
                }
            }
        }

        /// <summary>
        /// Plain auto-property that nothing in this class derives from CompanyName. It keeps
        /// whatever value was last assigned, even after CompanyName changes.
        /// </summary>
        [MaxLength(255)]
        public string CompanyNameNormalized { get; set; }

        [MaxLength(64)]
        public string Name { get; set; }

        [MaxLength(64)]
        public string NameNormalized { get; set; }

        [MaxLength(255)]
        public string CompanyNameOrNameNormalized { get; set; }

        [MaxLength(32)]
        public string Division { get; set; }

        private string street;
        [MaxLength(64)]
        public string Street
        {
            get => street;
            set
            {
                if (street != value)
                {
                    street = value;
                    OnPropertyChanged(nameof(Street));
                }
            }
        }

        private string zip;
        [MaxLength(15)]
        public string Zip
        {
            get => zip;
            set
            {
                if (zip != value)
                {
                    zip = value;
                    OnPropertyChanged(nameof(Zip));
                }
            }
        }

        private string city;
        [MaxLength(45)]
        public string City
        {
            get => city;
            set
            {
                if (city != value)
                {
                    city = value;
                    OnPropertyChanged(nameof(City));
                }
            }
        }

        /// <summary>
        /// Like the other normalized fields, the City setter does not update it.
        /// </summary>
        [MaxLength(45)]
        public string CityNormalized { get; set; }

        private string country;
        [MaxLength(2)]
        public string Country
        {
            get => country;
            set
            {
                if (country != value)
                {
                    country = value;
                    OnPropertyChanged(nameof(Country));
                }
            }
        }

        [MaxLength(98)]
        public string Email { get; set; }

        [MaxLength(40)]
        public string Phone { get; set; }

        [MaxLength(24)]
        public string MobilePhone { get; set; }

        [MaxLength(24)]
        public string Fax { get; set; }

        [MaxLength(32)]
        public string Web { get; set; }

        [MaxLength(20)]
        public string Number { get; set; }

        public int? DueDateLimit { get; set; }
        
        [MaxLength(12)]
        public string Contract { get; set; }

        [MaxLength(10)]
        public string SellingPriceType { get; set; }

        public Guid? PaymentMethodId { get; set; }

        [MaxLength(255)]
        public string Groups { get; set; }

        [MaxLength(255)]
        public string Keys { get; set; }

        public Guid? CenterId { get; set; }

        public Guid? OperationId { get; set; }

        [MaxLength(64)]
        public string Message { get; set; }

        /// <summary>
        /// Equals compares neither this flag nor the sync status below.
        /// </summary>
        public bool IsDeleted { get; set; }
        public MphSyncStatus MphSyncStatus { get; set; }

        private DateTimeOffset? serverModifiedDate;
        public DateTimeOffset? ServerModifiedDate
        {
            get => serverModifiedDate;
            // Every assignment goes through GetLocalTimeFromUtcDatabaseTime from EntityBase,
            // including the one sqlite-net makes when reading the row. The getter therefore
            // returns the converted value, not the raw stored one.
            set => serverModifiedDate = GetLocalTimeFromUtcDatabaseTime(value);
        }

        /// <summary>
        /// Content equality over 15 text fields: IdentificationNumber, TaxIdentificationNumber,
        /// CompanyName, Name, Division, Street, Zip, City, Country, Email, Phone, MobilePhone, Fax,
        /// Web and SellingPriceType. PhId, Number, the normalized fields, Groups, Keys, the Guid
        /// references, Message, Contract, DueDateLimit, IsDeleted and ServerModifiedDate play no
        /// part. Two records that differ only in those fields count as equal.
        /// </summary>
        public bool Equals(BusinessPartner other)
        {

            // A null argument is never equal, since the method always runs on a non-null instance.
            if (other == null)
            {
                return false;
            }

            // Both sides pass through EmptyIfNull before the ordinal, case-sensitive
            // string.Equals. The chain stops at the first mismatch.
            return IdentificationNumber.EmptyIfNull().Equals(other.IdentificationNumber.EmptyIfNull())
                   && TaxIdentificationNumber.EmptyIfNull().Equals(other.TaxIdentificationNumber.EmptyIfNull())
                   && CompanyName.EmptyIfNull().Equals(other.CompanyName.EmptyIfNull())
                   && Name.EmptyIfNull().Equals(other.Name.EmptyIfNull())
                   && Division.EmptyIfNull().Equals(other.Division.EmptyIfNull())
                   && Street.EmptyIfNull().Equals(other.Street.EmptyIfNull())
                   && Zip.EmptyIfNull().Equals(other.Zip.EmptyIfNull())
                   && City.EmptyIfNull().Equals(other.City.EmptyIfNull())
                   && Country.EmptyIfNull().Equals(other.Country.EmptyIfNull())
                   && Email.EmptyIfNull().Equals(other.Email.EmptyIfNull())
                   && Phone.EmptyIfNull().Equals(other.Phone.EmptyIfNull())
                   && MobilePhone.EmptyIfNull().Equals(other.MobilePhone.EmptyIfNull())
                   && Fax.EmptyIfNull().Equals(other.Fax.EmptyIfNull())
                   && Web.EmptyIfNull().Equals(other.Web.EmptyIfNull())
                   && SellingPriceType.EmptyIfNull().Equals(other.SellingPriceType.EmptyIfNull());
        }
    }
}
