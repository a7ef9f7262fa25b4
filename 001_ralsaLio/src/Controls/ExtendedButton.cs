/*
 * Button that upper-cases its Text on Android and carries a settable ControlId string.
 */
using System;

using Xamarin.Forms;

namespace ralsaLio.Controls
{
	public class ExtendedButton : Button
	{
		public String ControlId { get; set; }

		protected override void OnPropertyChanged(String propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == nameof(Text) && Device.RuntimePlatform == Device.Android && !String.IsNullOrEmpty(Text))
			{
				// Setting Text raises this handler again, but the repeated upper-cased value
				// changes nothing.
				Text = Text.ToUpper();
			}
		}
	}
}
