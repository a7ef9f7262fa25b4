using Prism.Services;
using Xamarin.Forms;

namespace ralsaLio.Controls.SynchronizationSettings
{
	public abstract class SynchronizationSettingsControlBase
		: Grid
	{
		/// <summary>
		/// Binds TwoWay by default, so values flow both from the bound source to the control and
		/// from the control to the source; the default is None.
		/// </summary>
		public static readonly BindableProperty SettingsInvalidValueProperty
			= BindableProperty.Create(nameof(SettingsInvalidValue), typeof(Constants.SettingsInvalidValue), typeof(SynchronizationSettingsControlBase), Constants.SettingsInvalidValue.None,
				BindingMode.TwoWay, null, OnSettingsInvalidValuePropertyChanged);

		private static void OnSettingsInvalidValuePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var settingsInvalidValue = (Constants.SettingsInvalidValue)newvalue;
			// None means no invalid setting, so subclasses are called only for actual invalid
			// values.
			if (settingsInvalidValue == Constants.SettingsInvalidValue.None)
				return;

			((SynchronizationSettingsControlBase)bindable).OnSettingsInvalidValueChanged(settingsInvalidValue);
		}

		public Constants.SettingsInvalidValue SettingsInvalidValue
		{
			get { return (Constants.SettingsInvalidValue)GetValue(SettingsInvalidValueProperty); }
			set { SetValue(SettingsInvalidValueProperty, value); }
		}

		protected virtual void OnSettingsInvalidValueChanged(Constants.SettingsInvalidValue settingsInvalidValue)
		{
			//Need to implement by childs
		}
	}
}
