/*
 * Sends a suggestion with only the form fields. It adds no data before sending and has nothing to
 * clean up afterwards.
 */
using ralsaLio.ServiceBox.Data;
using ralsaLio.ServiceBox.XmlRequest;
using System.Threading.Tasks;

namespace ralsaLio.ServiceBox.Service
{
    public class SuggestionMessageService : ServiceBoxServiceBase<SuggestionMessageDataContainer, SuggestionMessageXmlRequest>
    {
        protected override Task FillDataContainerWithAdditionalData()
        {
            return Task.CompletedTask;
        }

        protected override void FinalizeSendData()
        {

        }
    }
}
