using ralsaLio.Constants;
using Prism.Mvvm;
using System;
using Xamarin.Forms;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Provides common logic for view of one menu item.
	/// </summary>
	/// <typeparam name="TPage">Xamarin page for rendering.</typeparam>
	public abstract class MenuItemBase<TPage> : BindableBase, IMenuItem where TPage : Page
	{
		/// <summary>
		/// Shown as the entry's text.
		/// </summary>
		public abstract string Title { get; }
		public abstract string IconSource { get; }
		/// <summary>
		/// Page navigated to; defaults to TPage, but subclasses may pick it at runtime.
		/// </summary>
		public virtual Type TargetType => typeof(TPage);
	}
}
