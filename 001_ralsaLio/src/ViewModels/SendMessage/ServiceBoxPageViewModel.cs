/*
 * Customer-support form that uses the shared send flow with a ServiceBoxDataContainer;
 * ExistsCompany reports whether the cache holds an active company.
 */
using ralsaLio.Resources;
using ralsaLio.ServiceBox.Data;
using Prism.Navigation;
using ralsaLio.Utils;

namespace ralsaLio.ViewModels.SendMessage
{
    public class ServiceBoxPageViewModel : SendMessageViewModelBase<ServiceBoxDataContainer>
    {
       

        public override string Title => Strings.CustomerSupport;
        public override string FormInstruction => FormattedStrings.ServiceBoxInstruction;  

        public bool ExistsCompany => CompanyCacheProvider.ActiveCompany != null;

        public ServiceBoxPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            
        }

       
    }
}
