/*
 * Image file paths for the app's icons and pictures, built once when the class is first used. A
 * private prefix is chosen from the running platform: on UWP every path starts with "Assets/", and
 * elsewhere the bare file name is used, so the same field gives "Assets/backup.png" on UWP and
 * "backup.png" on other platforms. A few fields reuse another field's value instead of naming a
 * file, and one holds a format pattern rather than a finished path.
 */
namespace ralsaLio.Constants
{
    using Xamarin.Forms;

    public class ImageConstants
    {
        /// <summary>
        /// Static field initializers run in declaration order, so this field must stay above every
        /// path that uses it. If it were declared later, it would still be null when those paths
        /// are built, and because concatenating null gives an empty string, the UWP prefix would be
        /// dropped without any error.
        /// </summary>
        private static readonly string PathPrefix = Device.RuntimePlatform == Device.UWP ? "Assets/" : string.Empty;
        /// <summary>
        /// Holds a {0} placeholder, so this is a composite format pattern, not a file name; it has
        /// to be filled first, e.g. string.Format(AboutIcon, "2") on UWP gives
        /// "Assets/AboutIcon2.png".
        /// </summary>
        public static readonly string AboutIcon = PathPrefix + "AboutIcon{0}.png";
        public static readonly string AddressBook = PathPrefix + "addressbook.png";
        public static readonly string Ares = PathPrefix + "Ares.png";
        public static readonly string Backspace = PathPrefix + "backspace.png";
        public static readonly string Backup = PathPrefix + "backup.png";
        public static readonly string BackupHeader = PathPrefix + "BackupHeader.png";
        public static readonly string BackupInit = PathPrefix + "BackupInit.png";
        /// <summary>
        /// The selected and unselected states are separate files; the unselected one is the white
        /// image.
        /// </summary>
        public static readonly string BusinessPartnerSelected = PathPrefix + "businesspartner.png";
        public static readonly string BusinessPartnerUnselected = PathPrefix + "businesspartnerWhite.png";
        /// <summary>
        /// File names here do not always follow the field names, so match an asset by the string
        /// value, not by the field name.
        /// </summary>
        public static readonly string Cancel = PathPrefix + "zrusit.png";
        public static readonly string Cashbox = PathPrefix + "cashbox.png";
        public static readonly string CashboxOrange = PathPrefix + "cashboxOrange.png";
        public static readonly string CashboxWhite = PathPrefix + "cashboxWhite.png";
        public static readonly string Cross = PathPrefix + "krizek.png";
        public static readonly string Delay = PathPrefix + "delay.png";
        public static readonly string Delayed = PathPrefix + "delayed.png";
        public static readonly string Demo = PathPrefix + "Demo.png";
        /// <summary>
        /// Deposit, SaleVoucher and Withdrawal share the "ic_grid_prodejka" file-name stem, each
        /// with its own file.
        /// </summary>
        public static readonly string Deposit = PathPrefix + "ic_grid_prodejka_vklad.png";
        public static readonly string DocumentDelete = PathPrefix + "document_delete.png";
        public static readonly string Documents = PathPrefix + "documents.png";
        public static readonly string DropDownArrowWhite = PathPrefix + "DropDownArrowWhite.png";
        /// <summary>
        /// Enabled and disabled states are separate files; each Disabled field pairs with the field
        /// just above it.
        /// </summary>
        public static readonly string EetChooseCertificate = PathPrefix + "eet_choose_certificate.png";
        public static readonly string EetChooseCertificateDisabled = PathPrefix + "eet_choose_certificate_disabled.png";
        /// <summary>
        /// EetOn and EetOff are two separate images, as are the five EetStatus files below.
        /// </summary>
        public static readonly string EetOn = PathPrefix + "EET_odesila.png";
        public static readonly string EetOff = PathPrefix + "EET_neodesila.png";
        public static readonly string EetStatusDoNotSend = PathPrefix + "eet_status_donotsend.png";
        public static readonly string EetStatusError = PathPrefix + "eet_status_error.png";
        public static readonly string EetStatusSuccess = PathPrefix + "eet_status_success.png";
        public static readonly string EetStatusSuccessWithWarning = PathPrefix + "eet_status_successwithwarning.png";
        public static readonly string EetStatusWaiting = PathPrefix + "eet_status_waiting.png";
        public static readonly string Email = PathPrefix + "Email.png";
        public static readonly string Filter = PathPrefix + "Filter.png";
        public static readonly string FilterOn = PathPrefix + "FilterOn.png";
        public static readonly string Hardware = PathPrefix + "hardware.png";
        public static readonly string Help = PathPrefix + "Help.png";
        public static readonly string HelpMpohoda = PathPrefix + "HelpMPohoda.png";
        public static readonly string HelpMserver = PathPrefix + "HelpMServer.png";
        public static readonly string HelpPackage = PathPrefix + "HelpPackage.png";
        public static readonly string HelpRestore = PathPrefix + "HelpRestore.png";
        /// <summary>
        /// The field is named Reports but points at "history.png"; Intro below reuses this value.
        /// </summary>
        public static readonly string Reports = PathPrefix + "history.png";
        public static readonly string Home = PathPrefix + "home.png";
        public static readonly string HomeOrange = PathPrefix + "homeOrange.png";
        public static readonly string ChevronRight = PathPrefix + "chevron_right.png";
        public static readonly string Info = PathPrefix + "info.png";
        /// <summary>
        /// Copies the already built Reports value, so both fields always hold the same string. It
        /// must stay below Reports, because if it were read earlier it would still be null.
        /// </summary>
        public static readonly string Intro = Reports;
        public static readonly string IssueSlip = PathPrefix + "ic_issueslip.png";
        public static readonly string ItemList = PathPrefix + "seznamPolozek.png";
        public static readonly string ItemMenu = PathPrefix + "itemmenu.png";
        public static readonly string Keyboard = PathPrefix + "Keyboard.png";
        public static readonly string Lock = PathPrefix + "lock.png";
        public static readonly string Logout = PathPrefix + "logout.png";
        public static readonly string Magnifier = PathPrefix + "magnifier.png";
        public static readonly string MenuIcon = PathPrefix + "MenuIcon.png";
        public static readonly string MenuIconAdmin = PathPrefix + "MenuIconAdmin.png";
        public static readonly string Mpohoda = PathPrefix + "MPohoda.png";
        public static readonly string MpohodaHeader = PathPrefix + "MPohodaHeader.png";
        public static readonly string Mserver = PathPrefix + "MServer.png";
        public static readonly string MserverHeader = PathPrefix + "MServerHeader.png";
        public static readonly string NewBusinessPartner = PathPrefix + "NewBusinessPartner.png";
        public static readonly string Pay = PathPrefix + "zaplatit.png";
        public static readonly string Pckg = PathPrefix + "Pckg.png";
        public static readonly string PckgHeader = PathPrefix + "PckgHeader.png";
        public static readonly string Phone = PathPrefix + "Phone.png";
        /// <summary>
        /// Each of the four PhStatus images has its own file; Synchronized further down reuses the
        /// second one.
        /// </summary>
        public static readonly string PhStatusErrorAndNotSynchronized = PathPrefix + "PhStatusErrorAndNotSynchronized.png";
        public static readonly string PhStatusSynchronized = PathPrefix + "PhStatusSynchronized.png";
        public static readonly string PhStatusSynchronizedAndConfirmed = PathPrefix + "PhStatusSynchronizedAndConfirmed.png";
        public static readonly string PhStatusSynchronizedWithWarning = PathPrefix + "PhStatusSynchronizedWithWarning.png";
        public static readonly string Plus = PathPrefix + "plus.png";
        public static readonly string PrintPreview = PathPrefix + "printPreview.png";
        public static readonly string RadioChecked = PathPrefix + "radio_checked.png";
        public static readonly string RadioUnchecked = PathPrefix + "radio_unchecked.png";
        public static readonly string SaleVoucher = PathPrefix + "ic_grid_prodejka.png";
        public static readonly string SelectFolder = PathPrefix + "SelectFolder.png";
        public static readonly string SelectFolderDisabled = PathPrefix + "SelectFolderDisabled.png";
        public static readonly string Settings = PathPrefix + "settings.png";
        public static readonly string Settings2 = PathPrefix + "settings2.png";
        public static readonly string Star = PathPrefix + "Star.png";
        public static readonly string StockItems = PathPrefix + "stockitems.png";
        public static readonly string SwitchAccount = PathPrefix + "SwitchAccount.png";
        public static readonly string Synchronization = PathPrefix + "synchronization.png";
        /// <summary>
        /// Alias of PhStatusSynchronized, relying on that field being initialized above it;
        /// SynchronizedOld, by contrast, has its own file.
        /// </summary>
        public static readonly string Synchronized = PhStatusSynchronized;
        public static readonly string SynchronizedOld = PathPrefix + "SynchronizedOld.png";
        public static readonly string User = PathPrefix + "ic_user.png";
        public static readonly string UserAdmin = PathPrefix + "ic_user_admin.png";
        public static readonly string Web = PathPrefix + "Web.png";
        public static readonly string Withdrawal = PathPrefix + "ic_grid_prodejka_vyber.png";
        public static readonly string WithdrawalDepositPage = PathPrefix + "ic_kasa_vklad_vyber.png";

        /// <summary>
        /// Set apart from the list above, but built with the same platform prefix.
        /// </summary>
        public static readonly string CameraScannerButton = PathPrefix + "ico_barcode_button.png";
    }
}
