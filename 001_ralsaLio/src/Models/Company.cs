/*
 * Holds the company's own profile as a row of the Company table in the company database:
 * identification, name and address, VAT payer months, cash-box details, document texts and license
 * data. Several computed members are marked Ignore and are not stored: a display key, the name
 * with affix from ICompanyNameService, a full personal name and the VAT payer type for the current
 * month. IReportHeaderData is implemented explicitly; it prefers cash-box address values and maps
 * null to empty text. The license hash joins the customer id, identification numbers and license
 * dates into one string, hashes it with IHashService and Base64-encodes the bytes.
 */
using System;
using Xamarin.Forms;
using ralsaLio.Api;
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using ralsaLio.Providers;
using ralsaLio.Services;
using Newtonsoft.Json;
using SQLite;
using Velsara.Common.Interfaces;
using Velsara.Common.TestCompanies;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(nameof(Company))]
    public class Company : EntityBase, ICompanyIdentity, IReportHeaderData
    {
        private string cashBoxName;

        public string PhCustomerId => CustomerId;
        public string IC => IdentificationNumber;
        public string DIC => TaxIdentificationNumber;

        [MaxLength(15)]
        public string IdentificationNumber { get; set; }

        [MaxLength(18)]
        public string TaxIdentificationNumber { get; set; }

        public Guid? Key { get; set; }

        /// <summary>
        /// Format "N" gives 32 hex digits with no hyphens, upper-cased here; a null key yields an
        /// empty string.
        /// </summary>
        [Ignore]
        public string FriendlyKey => Key == null ? string.Empty : Key.Value.ToString("N").ToUpper();

        [MaxLength(8)]
        public string CustomerId { get; set; }
        public bool IsTestCompany { get; set; }


        [MaxLength(255)]
        public string CompanyName { get; set; }

        [MaxLength(7)]
        public string CompanyAffix { get; set; }

        /// <summary>
        /// Resolves ICompanyNameService from the container on every read, so the container must be
        /// set up before this property is read.
        /// </summary>
        [Ignore]
        public string CompanyNameWithAffix => ContainerProvider.Resolve<ICompanyNameService>().GetNameWithAffix(CompanyName, CompanyAffix);

        [MaxLength(255)]
        public string Surname { get; set; }
        [MaxLength(255)]
        public string Name { get; set; }

        /// <summary>
        /// Joins Name and Surname with one space and skips empty parts. Name "A" and Surname "B"
        /// give "A B"; only Surname "B" gives "B"; neither gives an empty string.
        /// </summary>
        [Ignore]
        public string FullName
        {
            get
            {
                string fullname = string.Empty;
                if (!string.IsNullOrEmpty(Name))
                {
                    fullname = Name;
                }
                if (!string.IsNullOrEmpty(Surname))
                {
                    if (!string.IsNullOrEmpty(fullname))
                    {
                        fullname += " ";
                    }
                    fullname += Surname;
                }
                return fullname;
            }
        }

        [MaxLength(64)]
        public string Street { get; set; }
        [MaxLength(10)]
        public string Number { get; set; }
        [MaxLength(15)]
        public string Zip { get; set; }
        [MaxLength(45)]
        public string City { get; set; }

        [MaxLength(40)]
        public string Phone { get; set; }
        [MaxLength(25)]
        public string MobilePhone { get; set; }
        [MaxLength(24)]
        public string Fax { get; set; }
        [MaxLength(98)]
        public string Email { get; set; }
        [MaxLength(32)]
        public string Web { get; set; }
        [MaxLength(160)]
        public string Register { get; set; }

        /// <summary>
        /// Bit flags, one per month, read by PayerType.
        /// </summary>
        public VatPayerMonths VatPayerMonths { get; set; }

        [Ignore]
        public PayerType PayerType
        {
            get
            {
                // Month n maps to bit n-1, so January is 1, March is 4 and December is 2048. With
                // January to March set (7), a read in March gives 7 & 4 = 4, a VAT payer. A read
                // in April checks 8 and gives a non-payer. The result follows the device's current
                // local date.
                VatPayerMonths checkMonth = (VatPayerMonths)(1 << (DateTime.Now.Month - 1));
                return (VatPayerMonths & checkMonth) == checkMonth ? PayerType.VatPayer : PayerType.NonVatPayer;
            }
        }
            



        public AccountancyType AccountancyType { get; set; }
        public BusinessLegalFormType BusinessLegalFormType { get; set; }

        [Ignore]
        public string InvWarning { get; set; }


        [Ignore]
        public byte[] Logo { get; set; }
        [Ignore]
        public byte[] Stamp { get; set; }


        /// <summary>
        /// A null Street gives an empty string even when Number is set. A null Number gives the
        /// street alone; otherwise the result is street, space, number.
        /// </summary>
        public string StreetWithNumber
        {
            get
            {
                if (Street != null)
                    return Street + (Number != null ? " " + Number : "");
                return string.Empty;
            }
        }




        public int? CashBoxPhId { get; set; }

        [MaxLength(6)]
        public string CashBoxName
        {
            get
            {
                return cashBoxName;
            }
            set
            {
                // Returns early on an equal value, so only a real change raises the notification.
                if (cashBoxName == value)
                    return;

                cashBoxName = value;
                OnPropertyChanged(nameof(CashBoxName));
            }
        }
        [MaxLength(32)]
        public string CashBoxDescription { get; set; }
        [MaxLength(255)]
        public string BusinessPremises { get; set; }

        [MaxLength(64)]
        public string CashBoxStreet { get; set; }
        [MaxLength(45)]
        public string CashBoxCity { get; set; }
        [MaxLength(15)]
        public string CashBoxZip { get; set; }
        [MaxLength(40)]
        public string CashBoxPhone { get; set; }
        [MaxLength(24)]
        public string CashBoxMobilePhone { get; set; }
        [MaxLength(24)]
        public string CashBoxFax { get; set; }
        [MaxLength(98)]
        public string CashBoxEmail { get; set; }

        public int? Centre { get; set; }
        public int? Operation { get; set; }

        public int? DefaultWarehouse { get; set; }

        public int? DefaultSellingPrice { get; set; }
        public int? DefaultPaymentType { get; set; }

        [MaxLength(240)]
        public string Text { get; set; }
        [MaxLength(240)]
        public string Footer { get; set; }
        public bool IsVatIncluded { get; set; }

        private DateTimeOffset? lastLicenseCheck;
        public DateTimeOffset? LastLicenseCheck
        {
            get => lastLicenseCheck;
            // Like the other date setters, it converts through GetLocalTimeFromUtcDatabaseTime on
            // each assignment, and the license hash input reads this converted value.
            set => lastLicenseCheck = GetLocalTimeFromUtcDatabaseTime(value);
        }

        private DateTimeOffset? licenseValidTo;
        public DateTimeOffset? LicenseValidTo
        {
            get => licenseValidTo;
            set => licenseValidTo = GetLocalTimeFromUtcDatabaseTime(value);
        }

        public MphVariantType MphVariant { get; set; }
        public LicenceOriginEnum LicenceOrigin { get; set; }

        /// <summary>
        /// The column may not be null when stored.
        /// </summary>
        [NotNull]
        public string LicenseHash { get; set; }

        string IReportHeaderData.CashBoxName => CashBoxName ?? string.Empty;
        /// <summary>
        /// The report header prefers the cash-box street and city and falls back to the company
        /// address; each of these members maps null to an empty string.
        /// </summary>
        string IReportHeaderData.StreetWithNumber => CashBoxStreet ?? StreetWithNumber ?? string.Empty;
        string IReportHeaderData.City => CashBoxCity ?? City ?? string.Empty;
        string IReportHeaderData.CompanyName => CompanyNameWithAffix ?? string.Empty;
        string IReportHeaderData.IdentificationNumber => IdentificationNumber ?? string.Empty;
        string IReportHeaderData.BusinessPremises => BusinessPremises ?? string.Empty;
        string IReportHeaderData.CashBoxDescription => CashBoxDescription ?? string.Empty;

        /// <summary>
        /// Base64 text of the bytes IHashService computes from GetLicenseHashInput.
        /// </summary>
        public string GetLicenseHashAsString()
        {
            return Convert.ToBase64String(GetLicenseHash());
        }

        private byte[] GetLicenseHash()
        {
            // Looked up through Xamarin's DependencyService on each call, so a platform
            // implementation must be registered.
            var calculator = DependencyService.Get<IHashService>();
            return calculator.ComputeHash(GetLicenseHashInput());
        }

        public string GetLicenseHashInput()
        {
            return GetLicenseHashInput(CustomerId, IdentificationNumber, TaxIdentificationNumber, LastLicenseCheck, LicenseValidTo);
        }

        /// <summary>
        /// Concatenates the five values with no separator, and any null becomes the literal NULL.
        /// Dates contribute DateTimeOffset.Ticks, the tick count of the clock time rather than
        /// UtcTicks, so the same instant at another offset changes the string. Example: customer
        /// C1, no identification number, tax id D and no dates give C1NULLDNULLNULL.
        /// </summary>
        private string GetLicenseHashInput(string customerId, string identificationNumber, string taxIdentificationNumber, DateTimeOffset? lastCheck, DateTimeOffset? validTo)
        {
            if (customerId == null)
            {
                customerId = "NULL";
            }

            if (identificationNumber == null)
            {
                identificationNumber = "NULL";
            }

            if (taxIdentificationNumber == null)
            {
                taxIdentificationNumber = "NULL";
            }

            var lastCheckString = lastCheck?.Ticks.ToString() ?? "NULL";
            var validToString = validTo?.Ticks.ToString() ?? "NULL";

            return customerId + identificationNumber + taxIdentificationNumber + lastCheckString + validToString;
        }
    }
}
