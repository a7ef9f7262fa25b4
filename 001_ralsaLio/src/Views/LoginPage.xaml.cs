using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    /// <summary>
    /// Code behind for the <see cref="LoginPage"/> xaml.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class LoginPage : ContentPage, IClearInstance
    {
        /// <summary>
        /// Default <see cref="LoginPage"/> constructor.
        /// </summary>
        public LoginPage()
        {
            // Builds the XAML tree and assigns named fields such as ControlCodeEntry. Until this
            // runs, those fields are null.
            InitializeComponent();
        }

        /// <summary>
        /// Clears all behaviors and custom bindings.
        /// </summary>
        public void ClearInstance()
        {
            // Removes the EntryLengthValidatorBehavior declared in the XAML, so the six-digit
            // limit on the control code no longer applies afterwards. LoginEntry's focus trigger
            // is left in place.
            this.ControlCodeEntry.Behaviors.Clear();
        }

        /// <summary>
        /// Gets or sets a <see cref="List{IClearInstance}"/> containing all children <see cref="IClearInstance"/>.
        /// </summary>
        public List<IClearInstance> ChildClearInstances { get; set; }
    }
}
