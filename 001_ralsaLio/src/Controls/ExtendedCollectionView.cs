/*
 * CollectionView that clears any selection right after it happens, so each tap acts as a one-shot
 * pick.
 */
using System;

using Xamarin.Forms;

namespace ralsaLio.Controls
{
	public class ExtendedCollectionView : CollectionView
	{
		protected override void OnPropertyChanged(String propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(SelectedItem))
			{
				if (SelectedItem != null)
				{
					// This is deferred to the main thread so the clear runs after the current
					// selection change finishes notifying.
					Device.BeginInvokeOnMainThread(() =>
					{
						SelectedItem = null;
					});
				}
			}
		}

		private void ClearSelectedItem()
		{
			SelectedItem = null;
		}
	}
}
