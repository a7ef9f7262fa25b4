/*
 * A list view with element recycling that turns row taps into a bindable command call and clears
 * the selection after every tap.
 */
using System;
using System.Windows.Input;

using ralsaLio.Events.WeakEvents;

using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class ListView : Xamarin.Forms.ListView
    {
        public ListView()
            : base(ListViewCachingStrategy.RecycleElement)
        {
            // Keeping the delegate in a field means the control itself holds a reference to the
            // handler it passes to the aggregator.
            itemTappedAction = OnItemTapped;
            ItemTapped += WeakRefEventAggregator.AddHandler<EventHandler<ItemTappedEventArgs>>(this, itemTappedAction);
        }

        public static readonly BindableProperty ItemClickCommandProperty = BindableProperty.Create(
            "ItemClickCommand",
            typeof(object),
            typeof(object),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public ICommand ItemClickCommand
        {
            get { return (ICommand)GetValue(ItemClickCommandProperty); }
            set { SetValue(ItemClickCommandProperty, value); }
        }

        private Action<object, ItemTappedEventArgs> itemTappedAction;

        private void OnItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // Clearing the selection first means no row stays selected after a tap.
            SelectedItem = null;
            if (e.Item != null)
            {
                // A null item, a null command or a false CanExecute makes the tap do nothing
                // beyond clearing the selection.
                if (ItemClickCommand != null && ItemClickCommand.CanExecute(e.Item))
                {
                    ItemClickCommand.Execute(e.Item);
                }
            }
        }
    }
}
