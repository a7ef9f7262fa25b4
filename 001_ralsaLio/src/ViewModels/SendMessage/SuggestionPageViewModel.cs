/*
 * Suggestion form that reuses the shared send flow with a SuggestionMessageDataContainer and
 * supplies only its own title and instruction text.
 */
using ralsaLio.ServiceBox.Data;
using Prism.Navigation;
using ralsaLio.Resources;

namespace ralsaLio.ViewModels.SendMessage
{
    public class SuggestionPageViewModel : SendMessageViewModelBase<SuggestionMessageDataContainer>
    {
        public override string Title => FormattedStrings.SuggestionForApp;
        public override string FormInstruction => FormattedStrings.SuggestionInstruction;

        public SuggestionPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}
