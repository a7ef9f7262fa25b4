/*
 * A menu entry model whose Title raises a property-change notification on each set, so bound views
 * refresh. IconSource and TargetType are plain properties that raise no notification.
 */
using System;
using Prism.Mvvm;
using Xamarin.Forms;

namespace ralsaLio.Utils.Menu
{
    public class MenuItem: BindableBase
    {
        private string title;
        public string Title
        {
            get => title;
            set
            {
                title = value;
                RaisePropertyChanged();
            }
        }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }
    }
}
