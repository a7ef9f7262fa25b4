/*
 * Lock page code-behind: builds its XAML controls on construction and, on ClearInstance, strips
 * every behavior from the PIN entry.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockPage : ContentPage, IClearInstance
    {
        public LockPage()
        {
            InitializeComponent();
        }

        public void ClearInstance()
        {
            // Clearing the collection detaches each behavior, so none keeps reacting to the entry
            // afterward.
            PinEntry.Behaviors.Clear();
        }

        public List<IClearInstance> ChildClearInstances { get; set; }
    }
}
