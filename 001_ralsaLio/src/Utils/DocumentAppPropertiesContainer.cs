using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Eet;

namespace ralsaLio.Utils
{
    /// <summary>
    /// Represent data container for document properties stored in app properties.
    /// </summary>
    public class DocumentAppPropertiesContainer
    {
        /// <summary>
        /// Clears the values of document properties (DocumentBusinessPartner, DocumentItems,...)
        /// </summary>
        public static async Task ClearDocumentAppPropertiesAsync()
        {
            // Setting this flag first marks the open sale as finished, so a restart does not try
            // to resume it while the other keys are still being cleared.
            await ApplicationProperty.SavePropertyValueAsync("WasCreatingOfDocumentEnded", true).ConfigureAwait(false);
            // Each key is set to null rather than removed, so later reads see an empty value
            // instead of the previous sale's data.
            await ApplicationProperty.SavePropertyValueAsync("DocumentEetStatus", null).ConfigureAwait(false);
            await ApplicationProperty.SavePropertyValueAsync("BusinessPartner", null).ConfigureAwait(false);
            await ApplicationProperty.SavePropertyValueAsync("DocumentItems", null).ConfigureAwait(false);
            await ApplicationProperty.SavePropertyValueAsync("ItemCounter", null).ConfigureAwait(false);
            await ApplicationProperty.SavePropertyValueAsync("SelectedSellingPriceId", null).ConfigureAwait(false);
            await ApplicationProperty.SavePropertyValueAsync("IsBusinessPartnerSellingPriceId", null).ConfigureAwait(false);
            await ApplicationProperty.SavePropertyValueAsync("DelayedDocumentAccount", null).ConfigureAwait(false);
            await ApplicationProperty.SavePropertyValueAsync("DocumentInternalNote", null).ConfigureAwait(false);
            await ApplicationProperty.SavePropertyValueAsync("DocumentPayments", null).ConfigureAwait(false);
            await ApplicationProperty.SavePropertyValueAsync("OperationId", null).ConfigureAwait(false);

            // The values above are only written in memory until this call persists them all at
            // once.
            await ApplicationProperty.SaveProperties().ConfigureAwait(false);
        }

        /// <summary>
        /// Clears the values of document properties (DocumentBusinessPartner, DocumentItems,...)
        /// </summary>
        public static void ClearDocumentAppProperties()
        {
            // Fire-and-forget: the task is not awaited, so the caller returns before clearing
            // finishes and any exception from it is never observed.
            var task = ClearDocumentAppPropertiesAsync();
        }

        /// <summary>
        /// Saves the specified EET status to application property.
        /// </summary>
        /// <param name="eetStatus">The EET status.</param>
        public static async Task SaveEetStatusToAppPropertyAsync(DocumentEetStatusEnum eetStatus)
        {
            // The enum is stored as its int value; the third argument is passed as true here,
            // unlike the calls in the clear method.
            await ApplicationProperty.SavePropertyValueAsync("DocumentEetStatus", (int)eetStatus, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves EET status to the app property asynchronous.
        /// </summary>
        /// <param name="eetStatus">The EET status.</param>
        public static void SaveEetStatusToAppProperty(DocumentEetStatusEnum eetStatus)
        {
            // Not awaited, so the status may not be saved yet when this method returns.
            var task = SaveEetStatusToAppPropertyAsync(eetStatus);
        }
    }
}
