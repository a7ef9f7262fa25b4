/*
 * Abstract filter base that loads its compiled XAML layout for each subclass.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class DocumentTypeFilterBase : PartialFilter
    {
        /// <summary>
        /// Base constructors run first, so subclass constructor bodies already see the loaded
        /// controls.
        /// </summary>
        protected DocumentTypeFilterBase() => InitializeComponent();
    }
}
