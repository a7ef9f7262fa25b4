/*
 * Resets view-model fields on the init page, implementing IClearInstance; which fields are reset
 * depends on which form the page currently shows.
 */
using System;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ralsaLio.Constants;
using ralsaLio.Providers;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.Utils.Legacy;
using ralsaLio.ViewModels.InitPages;

namespace ralsaLio.Views.InitPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    // Attribute only for IoC registration (setting up dependency injection container)
    [IocRegisterNavigation]
    public partial class InitPage : InitPageBase, IClearInstance
    {
        public void ClearValues()
        {
            // In the License form, the two-step result message and the control code are cleared;
            // any other form value instead hides the license error and empties its text.
            if(ViewModel?.InitPageForm == InitPageFormEnum.License)
            {
                ViewModel.TwoStepResultMsg = null;
                ViewModel.ControlCode = null;
            }
            else
            {
                ViewModel.IsLicenseErrorVisible = false;
                ViewModel.LicenseError = null;
            }
        }
    }
}
