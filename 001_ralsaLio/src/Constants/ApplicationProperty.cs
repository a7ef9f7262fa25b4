using Newtonsoft.Json;
using Velsara.Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Constants
{
    /// <summary>
    /// Keys of the app's persisted key store; renaming a value orphans data already saved under the
    /// old key.
    /// </summary>
    public class ApplicationProperty
    {
        /// <summary>
        /// The unique identifier of company, saved as <see cref="string"/>.
        /// </summary>
        public const string CompanyId = nameof(CompanyId);

        /// <summary>
        /// The value of <see cref="SearchTypeEnum"/>.
        /// </summary>
        public const string SelectedSearchType = nameof(SelectedSearchType);

        /// <summary>
        /// The value of <see cref="ActualTilesTypeEnum"/>.
        /// </summary>
        public const string SelectedWarehouseType = "ActualTilesType";

        /// <summary>
        /// The value  of <see cref="HasCreatingOfDocumentEnded"/>.
        /// </summary>
        public const string WasCreatingOfDocumentEnded = nameof(WasCreatingOfDocumentEnded);

        /// <summary>
        /// The status of <see cref="DocumentEetStatusHolder"/>.
        /// </summary>
        public const string DocumentEetStatus = nameof(DocumentEetStatus);

        /// <summary>
        /// The serialized instance of <see cref="Models.BusinessPartner"/>.
        /// </summary>
        public const string BusinessPartner = nameof(BusinessPartner);

        /// <summary>
        /// The serialized instance of <see cref="ObservableCollection{T}"/> of <see cref="Models.GridDocumentItem"/>.
        /// </summary>
        public const string DocumentItems = nameof(DocumentItems);

        /// <summary>
        /// The serialized instance of <see cref="ObservableCollection{T}"/> of <see cref="Models.GridDocumentPayment"/>.
        /// </summary>
        public const string DocumentPayments = nameof(DocumentPayments);

        /// <summary>
        /// The sequence number of delayed document.
        /// </summary>
        public const string ItemCounter = nameof(ItemCounter);

        /// <summary>
        /// The serialized instance of <see cref="Models.Warehouse"/>.
        /// </summary>
        public const string SelectedWarehouse = nameof(SelectedWarehouse);

        /// <summary>
        /// The unique identifier of selected selling price.
        /// </summary>
        public const string SelectedSellingPriceId = nameof(SelectedSellingPriceId);

        /// <summary>
        /// Boolean value of <see cref="BusinessPartner"/>.SellingPriceId.HasValue
        /// </summary>
        public const string IsBusinessPartnerSellingPriceId = nameof(IsBusinessPartnerSellingPriceId);

        /// <summary>
        /// The unique identifier of returned delayed document.
        /// </summary>
        public const string ReturnedDelayedDocumentId = nameof(ReturnedDelayedDocumentId);

        /// <summary>
        /// The same property like <see cref="BusinessPartner"/> but used only for creating delayed document.
        /// </summary>
        public const string DelayedDocumentAccount = nameof(DelayedDocumentAccount);

        /// <summary>
        /// The internal note for documents.
        /// </summary>
        public const string DocumentInternalNote = nameof(DocumentInternalNote);

        /// <summary>
        /// Property for saving selected period type for creating settlements.
        /// </summary>
        public const string SelectedPeriodType = nameof(SelectedPeriodType);

        /// <summary>
        /// The id of the <see cref="PaymentMethod"/> that will be preselected for each new sale voucher.
        /// </summary>
        public const string SaleVouchersDefaultPaymentMethodId = nameof(SaleVouchersDefaultPaymentMethodId);

        /// <summary>
        /// The id of the <see cref="PaymentMethod"/> that will be preselected for each new document of other agendas.
        /// </summary>
        public const string OtherAgendasDefaultPaymentMethodId = nameof(OtherAgendasDefaultPaymentMethodId);

        /// <summary>
        /// The value of report filter.
        /// </summary>
        public const string ReportsFilter = nameof(ReportsFilter);

        /// <summary>
        /// The value of sale voucher filter.
        /// </summary>
        public const string SaleVoucherFilter = nameof(SaleVoucherFilter);

        /// <summary>
        /// The value of issue slip filter.
        /// </summary>
        public const string IssueSlipFilter = nameof(IssueSlipFilter);

        /// <summary>
        /// The selected operationId saved from previous operation.
        /// </summary>
        public const string OperationId = nameof(OperationId);

        /// <summary>
        /// The modified date of rights from mPh saved from previous session.
        /// </summary>
        public const string MphModifiedDateOfRights = nameof(MphModifiedDateOfRights);

        /// <summary>
        /// The accessToDocumentsOfOtherUsers value from mPh stored in saved modifiedDateOfRights value.
        /// </summary>
        public const string MphCurrentHasAccessToDocumentsOfOtherUsers = nameof(MphCurrentHasAccessToDocumentsOfOtherUsers);

        /// <summary>
        /// New accessToDocumentsOfOtherUsers value from mph which determines approving deletion of syncronized documents.
        /// </summary>
        public const string MphNewHasAccessToDocumentsOfOtherUsers = nameof(MphNewHasAccessToDocumentsOfOtherUsers);

        /// <summary>
        /// The accessToWarehouses values from mPh stored in saved modifiedDateOfRights value.
        /// </summary>
        public const string MphCurrentWarehouseRights = nameof(MphCurrentWarehouseRights);

        /// <summary>
        /// New accessToWarehouses values from mph which determines approving deletion of syncronized delayed documents.
        /// </summary>
        public const string MphNewWarehouseRights = nameof(MphNewWarehouseRights);

        /// <summary>
        /// The isAdmin value from mPh stored in saved modifiedDateOfRights value.
        /// </summary>
        public const string MphCurrentIsAdmin = nameof(MphCurrentIsAdmin);

        /// <summary>
        /// New isAdmin value from mph which determines approving deletion of syncronized documents.
        /// </summary>
        public const string MphNewIsAdmin = nameof(MphNewIsAdmin);

        /// <summary>
        /// Determines whether an old version of MPO warning has been shown.
        /// </summary>
        public const string OldPohodaVersionWarningShowed = nameof(OldPohodaVersionWarningShowed);

        /// <summary>
        /// Stores the id of installation client - used for lock functionality purposes
        /// </summary>
        public const string InstallationId = nameof(InstallationId);

        /// <summary>
        /// Api url saved by user as custom method for .mpohoda sync (instead of default one used for Google Play).
        /// </summary>
        public const string CustomApiUrl = nameof(CustomApiUrl);

        /// <summary>
        /// Property which marks that custom page can be used instead of default for Google Play.
        /// </summary>
        public const string IsCustomApiUrlUsed = nameof(IsCustomApiUrlUsed);

        /// <summary>
        /// Before Application.Current exists, reads and writes go to a fresh throwaway dictionary
        /// each time and are lost.
        /// </summary>
        public static IDictionary<string, object> ApplicationProperties
            => Application.Current?.Properties ?? new Dictionary<string, object>();

        /// <summary>
        /// Gets the string value of <see cref="ApplicationProperty"/> if the key is found, otherwise returns null.
        /// </summary>
        public static string GetStringPropertyValue(string applicationPropertyKey)
        {
            // Absent keys return null; a stored non-string value also yields null through the as
            // cast.
            if (ApplicationProperties.ContainsKey(applicationPropertyKey))
            {
                return GetPropertyValue(applicationPropertyKey) as string;
            }

            return null;
        }

        /// <summary>
        /// Gets the value of <see cref="ApplicationProperty"/> deserialized into a <typeparamref name="T"/> object if the key is found, otherwise returns null.
        /// </summary>
        public static T GetObjectPropertyValue<T>(string applicationPropertyKey) where T : class
        {
            // Values are stored as JSON strings; a missing, empty or non-string value yields null.
            if (ApplicationProperties.ContainsKey(applicationPropertyKey))
            {
                var serializedValue = GetPropertyValue(applicationPropertyKey) as string;

                if (!string.IsNullOrEmpty(serializedValue))
                {
                    return JsonConvert.DeserializeObject<T>(serializedValue);
                }
            }

            return default;
        }

        /// <summary>
        /// Saves property value and saves properties immediately by default.
        /// </summary>
        public static async Task SavePropertyValueAsync(string applicationPropertyKey, object value, bool saveImmediately = true)
        {
            // With saveImmediately false the value stays only in memory until SaveProperties runs.
            ApplicationProperties[applicationPropertyKey] = value;
            if (saveImmediately)
            {
                await SaveProperties().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The overload for called of <see cref="SavePropertyValueAsync(string, object, bool)"/> due to end user performance.
        /// </summary>
        public static void SavePropertyValue(string applicationPropertyKey, object value, bool saveImmediately = true)
        {
            // It is not necassary to wait for task completes as finilizing of result used in calling method.
            SavePropertyValueAsync(applicationPropertyKey, value, saveImmediately);
        }

        /// <summary>
        /// Clears non-deletable (<see cref="NonDeletableProperties"/>) properties.
        /// </summary>
        public static async Task ClearAllApplicationPropertiesAsync()
        {
            // Keys are copied to a list first because the loop writes into the same dictionary.
            var propertiesToClear = ApplicationProperties
                .Where(i => i.Key.NotIn(NonDeletableProperties))
                .Select(i => i.Key)
                .ToList();

            foreach (var key in propertiesToClear)
            {
                // Keys are set to null rather than removed; each write defers saving so the store
                // is persisted once below.
                await SavePropertyValueAsync(key, default, false).ConfigureAwait(false);
            }

            await SaveProperties().ConfigureAwait(false);
        }

        public static async Task SaveProperties()
        {
            // Unlike ApplicationProperties, this has no fallback and needs Application.Current to
            // be set.
            await Application.Current.SavePropertiesAsync().ConfigureAwait(false);
        }

        private static object GetPropertyValue(string applicationPropertyKey) =>
            ApplicationProperties[applicationPropertyKey];

        /// <summary>
        /// These keys survive ClearAllApplicationPropertiesAsync: the installation id and the
        /// custom API URL settings.
        /// </summary>
        private static readonly HashSet<string> NonDeletableProperties = new HashSet<string>()
        {
            InstallationId,
            IsCustomApiUrlUsed,
            CustomApiUrl
        };
    }
}
