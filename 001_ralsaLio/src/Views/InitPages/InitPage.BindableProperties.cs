using ralsaLio.Constants;
using ralsaLio.ViewModels.InitPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Views.InitPages
{
    /// <summary>
    /// A page view which allows user to choose between importing license json file, entering product key 
    /// or using demo license
    /// </summary>
    public partial class InitPage
    {
        #region bindable properties

        /// <summary>
        /// Backing bindable property for showing view on this page.
        /// </summary>
        private static readonly BindableProperty InitPageFormProperty = BindableProperty.Create(
            nameof(InitPageForm), typeof(InitPageFormEnum), typeof(InitPage), InitPageFormEnum.SyncTypeSelection,
            BindingMode.OneWay, null, OnInitPageFormPropertyChanged);
        #endregion

        /// <summary>
        /// Used for showing correct view.
        /// </summary>
        private InitPageFormEnum InitPageForm { get; set; }
    }
}
