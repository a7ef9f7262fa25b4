/*
 * Holds one company's application settings as a single SQLite row and derives permission checks
 * from restriction flags that are guarded by a stored hash. Properties with backing fields raise
 * OnPropertyChanged only when the value really changes, while auto-properties raise nothing. Each
 * ...Secured property combines IsRestrictionsHashValid with its own flag, and eleven of them also
 * pass when UserProvider.IsAdmin is true. The constructor subscribes to UserIsAdminChangedEvent so
 * that those eleven are re-announced when admin status changes, and the finalizer removes the
 * subscription. The hash check and GetRestrictionsHashAsString both hash the same string, built by
 * GetRestrictionsHashInput.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using ralsaLio.Events;
using ralsaLio.Services;
using ralsaLio.Utils;
using Prism.Events;
using SQLite;
using Velsara.Terminals.Enums;
using System;
using System.IO;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace ralsaLio.Models
{
    /// <summary>
    /// Mapped to the SQLite table Settings; members marked Ignore are computed on read and have no
    /// column.
    /// </summary>
    [CompanyDatabase]
    [Table("Settings")]
    public class Settings : EntityBase, IEquatable<Settings>
    {
        public int DefaultVatRate { get; set; }

        public Guid SelectedPrinterId { get; set; }

        public bool IsAutomaticPrintAllowed { get; set; }

        private bool isStockItemChildPrintingAllowed;
        public bool IsStockItemChildPrintingAllowed
        {
            get { return isStockItemChildPrintingAllowed; }
            set
            {
                // The early return means bindings get no notification when the new value equals
                // the old one. Every backing-field setter in this class follows this rule.
                if (isStockItemChildPrintingAllowed == value)
                {
                    return;
                }

                isStockItemChildPrintingAllowed = value;

                OnPropertyChanged("IsStockItemChildPrintingAllowed");
            }
        }

        public bool IsItemCodePrinted { get; set; }

        public bool IsItemNotePrinted { get; set; }

        private string issued;

        /// <summary>
        /// MaxLength sets the declared column length for the SQLite schema; the setter neither
        /// checks nor trims the value.
        /// </summary>
        [MaxLength(100)]
        public string Issued
        {
            get { return issued; }
            set
            {
                if (issued == value)
                {
                    return;
                }

                issued = value;
                OnPropertyChanged("Issued");
            }
        }

        public bool IsIssuedEmailPrinted { get; set; }

        [MaxLength(50)]
        public string ServerAddress { get; set; }

        public int ServerPort { get; set; }

        public SyncTypeEnum SyncType { get; set; }

        public bool IsDocumentSendImmediately { get; set; }

        private bool isPackageSecured;
        public bool IsPackageSecured
        {
            get { return isPackageSecured; }
            set
            {
                if (isPackageSecured != value)
                {
                    isPackageSecured = value;
                    OnPropertyChanged("IsPackageSecured");
                }
            }
        }

        private bool deleteSynchronizedDocuments;

        public bool DeleteSynchronizedDocuments
        {
            get { return deleteSynchronizedDocuments; }
            set
            {
                if (deleteSynchronizedDocuments != value)
                {
                    deleteSynchronizedDocuments = value;
                    OnPropertyChanged("DeleteSynchronizedDocuments");
                }
            }
        }

        private int deleteDocumentsDayLimit;
        public int DeleteDocumentsDayLimit
        {
            get { return deleteDocumentsDayLimit; }
            set
            {
                if (deleteDocumentsDayLimit != value)
                {
                    deleteDocumentsDayLimit = value;
                    OnPropertyChanged("DeleteDocumentsDayLimit");
                }
            }
        }

        public bool IsEetUsed { get; set; }

        public DateTime EetUsedFrom { get; set; }

        [MaxLength(50)]
        public string EetCertificateAlias { get; set; }

        private int? eetBusinessPremisesId;
        public int? EetBusinessPremisesId
        {
            get { return eetBusinessPremisesId; }
            set
            {
                // The == on int? treats two nulls as equal and null versus a number as different,
                // so clearing or setting the id both notify.
                if (eetBusinessPremisesId == value)
                {
                    return;
                }

                eetBusinessPremisesId = value;
                OnPropertyChanged("EetBusinessPremisesId");
            }
        }

        private string eetCashRegisterId;
        [MaxLength(20)]
        public string EetCashRegisterId
        {
            get { return eetCashRegisterId; }
            set
            {
                if (eetCashRegisterId == value)
                {
                    return;
                }

                eetCashRegisterId = value;
                OnPropertyChanged("EetCashRegisterId");
            }
        }

        public int? EetSaleMode { get; set; }

        public bool? EetIsVerificationSendingMode { get; set; }

        public int? EetTimeout { get; set; }

        public bool IsCheckPinAtStartup { get; set; }

        public bool IsApplicationLocked { get; set; }

        [MaxLength(50)]
        public string Pin { get; set; }

        public string SaleVoucherText { get; set; }

        public string SaleVoucherItemText { get; set; }

        public bool IsDocumentItemsGrouped { get; set; }

        public bool DisplayNegativeStockItems { get; set; }

        public bool IsWeightEanUsed { get; set; }

        private bool isTerminalUsed;

        public bool IsTerminalUsed
        {
            get { return isTerminalUsed; }
            set
            {
                if (isTerminalUsed != value)
                {
                    isTerminalUsed = value;
                    OnPropertyChanged("IsTerminalUsed");
                }
            }
        }

        private string terminalIp;

        [MaxLength(15)]
        public string TerminalIp
        {
            get { return terminalIp; }
            set
            {
                if (terminalIp != value)
                {
                    terminalIp = value;
                    OnPropertyChanged("TerminalIp");
                }
            }
        }

        private int terminalPort;

        public int TerminalPort
        {
            get { return terminalPort; }
            set
            {
                if (terminalPort != value)
                {
                    terminalPort = value;
                    OnPropertyChanged("TerminalPort");
                }
            }
        }


        public bool TerminalPaymentConfirmation { get; set; }

        [MaxLength(8)]
        public string TerminalErcId { get; set; }

        public PaymentTerminalTypeEnum PaymentTerminalType { get; set; }

        private string backupDirectory;
        public string BackupDirectory
        {
            get { return backupDirectory; }
            set
            {
                if (backupDirectory != value)
                {
                    backupDirectory = value;
                    OnPropertyChanged("BackupDirectory");
                }
            }
        }

        public string BackupUri { get; set; }

        private bool deleteBackups;
        public bool DeleteBackups
        {
            get { return deleteBackups; }
            set
            {
                if (deleteBackups != value)
                {
                    deleteBackups = value;
                    OnPropertyChanged("DeleteBackups");
                }
            }
        }

        private int backupsToKeep;
        public int BackupsToKeep
        {
            get { return backupsToKeep; }
            set
            {
                if (backupsToKeep != value)
                {
                    backupsToKeep = value;
                    OnPropertyChanged("BackupsToKeep");
                }
            }
        }

        public bool BackupBeforeSync { get; set; }

        /// <summary>
        /// The flags from LockPin through CanCreateIssueSlip are the restriction set. They feed
        /// GetRestrictionsHashInput in a fixed order, and each flag is honoured through its
        /// ...Secured property only while the hash matches.
        /// </summary>
        public bool LockPin { get; set; }

        public bool Administration { get; set; }

        public bool CreateCustomer { get; set; }

        public string AdministrationPass { get; set; }

        public bool ChangePrice { get; set; }

        public bool TextItems { get; set; }

        public bool DepositsWithdrawals { get; set; }

        public bool DelayedDocument { get; set; }

        public bool AgendaHistory { get; set; }

        public bool ChangeEet { get; set; }

        public bool DeleteRecords { get; set; }

        public bool ExportXml { get; set; }

        public bool CreateBackup { get; set; }

        public bool RestoreBackup { get; set; }

        public bool CreateCashRegisterDoc { get; set; }

        public bool AccountDayByDay { get; set; }

        public bool CanDoDiffExport { get; set; }

        public bool CanCreateIssueSlip { get; set; }

        /// <summary>
        /// This is the stored hash that IsRestrictionsHashValid checks against the current flags.
        /// When it does not match, every ...Secured property is false unless the property also
        /// accepts an admin user.
        /// </summary>
        public string RestrictionsHash { get; set; }

        /// <summary>
        /// The result is computed on the first read and cached in isRestrictionsHashValid. Nothing
        /// in this class resets it, so changing the flags or RestrictionsHash after the first read
        /// does not change the answer for this instance.
        /// </summary>
        [Ignore]
        public bool IsRestrictionsHashValid
        {
            get
            {
                if (isRestrictionsHashValid == null)
                {
                    // GetRestrictionsHashInput is passed as a method group, so HashServiceHelper
                    // receives a delegate that builds the input string, not a string computed in
                    // advance.
                    isRestrictionsHashValid = HashServiceHelper.CheckHashValidity(RestrictionsHash, GetRestrictionsHashInput);
                }

                return isRestrictionsHashValid.Value;
            }
        }

        /// <summary>
        /// This property, like AdministrationSecured, AccountDayByDaySecured,
        /// CreateCashRegisterDocSecured, CreateCustomerSecured and CanDoDiffExportSecured, has no
        /// IsAdmin clause. It depends only on the hash and the flag, so an admin user gets no
        /// bypass.
        /// </summary>
        [Ignore]
        public bool LockPinSecured
        {
            get { return IsRestrictionsHashValid && LockPin; }
        }

        [Ignore]
        public bool AdministrationSecured
        {
            get { return IsRestrictionsHashValid && Administration; }
        }

        /// <summary>
        /// The extra || UserProvider.IsAdmin lets an admin pass even when the hash is invalid or
        /// the flag is off. For example, an invalid hash with ChangePrice true and IsAdmin false
        /// gives false; the same values with IsAdmin true give true.
        /// </summary>
        [Ignore]
        public bool ChangePriceSecured
        {
            get { return (IsRestrictionsHashValid && ChangePrice) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool TextItemsSecured
        {
            get { return (IsRestrictionsHashValid && TextItems) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool DelayedDocumentSecured
        {
            get { return (IsRestrictionsHashValid && DelayedDocument) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool ChangeEetSecured
        {
            get { return (IsRestrictionsHashValid && ChangeEet) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool DeleteRecordsSecured
        {
            get { return (IsRestrictionsHashValid && DeleteRecords) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool ExportXmlSecured
        {
            get { return (IsRestrictionsHashValid && ExportXml) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool CreateBackupSecured
        {
            get { return (IsRestrictionsHashValid && CreateBackup) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool RestoreBackupSecured
        {
            get { return (IsRestrictionsHashValid && RestoreBackup) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool AccountDayByDaySecured
        {
            get { return IsRestrictionsHashValid && AccountDayByDay; }
        }

        [Ignore]
        public bool CreateCashRegisterDocSecured
        {
            get { return IsRestrictionsHashValid && CreateCashRegisterDoc; }
        }

        [Ignore]
        public bool CreateCustomerSecured
        {
            get { return IsRestrictionsHashValid && CreateCustomer; }
        }

        [Ignore]
        public bool AgendaHistorySecured
        {
            get { return (IsRestrictionsHashValid && AgendaHistory) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool DepositsWithdrawalsSecured
        {
            get { return (IsRestrictionsHashValid && DepositsWithdrawals) || UserProvider.IsAdmin; }
        }

        [Ignore]
        public bool CanDoDiffExportSecured
        {
            get { return IsRestrictionsHashValid && CanDoDiffExport; }
        }

        [Ignore]
        public bool CanCreateIssueSlipSecured
        {
            get { return (IsRestrictionsHashValid && CanCreateIssueSlip) || UserProvider.IsAdmin; }
        }

        public bool IsCenterUsed { get; set; }

        public bool IsOperationUsed { get; set; }

        /// <summary>
        /// Null means the hash check has not run yet for this instance.
        /// </summary>
        private bool? isRestrictionsHashValid;

        /// <summary>
        /// The token is kept so that the finalizer can remove exactly this subscription.
        /// </summary>
        private readonly SubscriptionToken userIsAdminChangedToken;

        public Settings()
        {
            // Each new Settings instance registers its own handler, so every live instance reacts
            // to an admin change.
            userIsAdminChangedToken = EventSystem.Subscribe<UserIsAdminChangedEvent>(OnUserIsAdminChanged);
        }

        /// <summary>
        /// Raises notifications for exactly the eleven ...Secured properties that read
        /// UserProvider.IsAdmin, because their values can change while no property of this object
        /// changes. Any new admin-dependent ...Secured property must be added here, or its bindings
        /// will not refresh.
        /// </summary>
        private void OnUserIsAdminChanged()
        {
            OnPropertyChanged("ChangePriceSecured");
            OnPropertyChanged("TextItemsSecured");
            OnPropertyChanged("DelayedDocumentSecured");
            OnPropertyChanged("ChangeEetSecured");
            OnPropertyChanged("DeleteRecordsSecured");
            OnPropertyChanged("ExportXmlSecured");
            OnPropertyChanged("CreateBackupSecured");
            OnPropertyChanged("RestoreBackupSecured");
            OnPropertyChanged("DepositsWithdrawalsSecured");
            OnPropertyChanged("AgendaHistorySecured");
            OnPropertyChanged("CanCreateIssueSlipSecured");
        }

        /// <summary>
        /// Two instances are equal when their XmlSerializer output matches exactly as text. The
        /// result therefore depends on what the serializer writes, not on object identity. Both
        /// sides use the same serializer, so property order and formatting are the same on each
        /// side.
        /// </summary>
        public bool Equals(Settings comperToSettings)
        {
            var xmlser = new XmlSerializer(typeof(Settings));
            var sw1 = new StringWriter();
            var sw2 = new StringWriter();

            xmlser.Serialize(sw1, comperToSettings);
            xmlser.Serialize(sw2, this);

            return sw1.ToString().Equals(sw2.ToString());
        }

        /// <summary>
        /// Returns the Base64 text of the hash over the same input that IsRestrictionsHashValid
        /// checks.
        /// </summary>
        public string GetRestrictionsHashAsString()
        {
            return Convert.ToBase64String(GetRestrictionsHash());
        }

        private byte[] GetRestrictionsHash()
        {
            // The hash algorithm comes from whatever IHashService the Xamarin.Forms
            // DependencyService resolves for the running platform.
            return DependencyService.Get<IHashService>().ComputeHash(GetRestrictionsHashInput());
        }

        /// <summary>
        /// Concatenates the bool text ("True" or "False") of the seventeen restriction flags in a
        /// fixed order. For example, LockPin true with all others false gives "True" followed by
        /// sixteen "False". Reordering, adding or removing a flag changes this string, so hashes
        /// stored earlier will no longer match. The leading ToString makes the whole expression a
        /// string concatenation.
        /// </summary>
        private string GetRestrictionsHashInput()
        {
            return LockPin.ToString() + Administration + CreateCustomer + ChangePrice + TextItems + DepositsWithdrawals +
                    DelayedDocument + AgendaHistory + ChangeEet + DeleteRecords + ExportXml + CreateBackup + RestoreBackup +
                    CreateCashRegisterDoc + AccountDayByDay + CanDoDiffExport + CanCreateIssueSlip;
        }

        /// <summary>
        /// Returns true only when LockPin is set but IsCheckPinAtStartup is off. The other three
        /// combinations of the two flags give false.
        /// </summary>
        public bool IsSecurityActionNeededAfterSync()
        {
            if (!IsCheckPinAtStartup && LockPin)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns true when the PIN check at startup is enabled but no PIN is stored (null or
        /// empty).
        /// </summary>
        public bool IsNeededToFillPin()
        {
            return IsCheckPinAtStartup && string.IsNullOrEmpty(Pin);
        }

        /// <summary>
        /// Raises the notification without changing the value. Callers use it to refresh bindings
        /// when the setter's equality check suppressed the event.
        /// </summary>
        public void RaiseDeleteDocumentsDayLimitChanged()
        {
            OnPropertyChanged("DeleteDocumentsDayLimit");
        }

        /// <summary>
        /// Same as RaiseDeleteDocumentsDayLimitChanged, but for BackupsToKeep.
        /// </summary>
        public void RaiseBackupsToKeepChanged()
        {
            OnPropertyChanged("BackupsToKeep");
        }

        /// <summary>
        /// Removes the subscription that was made in the constructor, using the stored token.
        /// </summary>
        ~Settings()
        {
            EventSystem.Unsubscribe<UserIsAdminChangedEvent>(userIsAdminChangedToken);
        }
    }
}
