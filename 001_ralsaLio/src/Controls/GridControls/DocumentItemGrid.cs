/*
 * A Xamarin.Forms grid whose layout comes from compiled XAML; it exposes one bindable command so a
 * parent page can bind the document item's menu action.
 */
using System.Windows.Input;

using ralsaLio.Models.Documents.SaleVoucher;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.GridControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentItemGrid : Grid
    {
        /// <summary>
        /// No default value is given, so the command is null until bound or set.
        /// </summary>
        public static readonly BindableProperty DocumentItemMenuProperty = BindableProperty.Create(nameof(DocumentItemMenu),
                typeof(ICommand),
                typeof(DocumentItemGrid));

        public ICommand DocumentItemMenu
        {
            get => (ICommand)GetValue(DocumentItemMenuProperty);
            set => SetValue(DocumentItemMenuProperty, value);
        }

        public DocumentItemGrid()
        {
            // Builds the children declared in this control's XAML.
            InitializeComponent();
        }
    }
}
