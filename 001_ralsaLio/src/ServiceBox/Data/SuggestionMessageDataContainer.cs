/*
 * Suggestion form data whose subject is the localized app-suggestion text. It adds no fields to
 * the base.
 */
using ralsaLio.Resources;

namespace ralsaLio.ServiceBox.Data
{
    public class SuggestionMessageDataContainer : ServiceBoxDataContainerBase
    {
        protected override string GetSubject()
        {
            return FormattedStrings.SuggestionForApp;
        }
    }
}
