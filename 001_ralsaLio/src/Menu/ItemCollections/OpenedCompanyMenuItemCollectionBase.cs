/*
 * Builds the menu for an opened company and keeps the Reports and Documents items in step with the
 * AgendaHistorySecured company setting. Initialize reads the setting, subscribes to the
 * admin-exists and user-is-admin events, and only then fills the list through the base class, so
 * the first fill already includes or leaves out the two items. Each later event re-reads the
 * setting. A change raises a property notification, and the OnPropertyChanged override then
 * inserts or removes the same two cached item instances. Finalize drops both subscriptions.
 */
using ralsaLio.Events;
using ralsaLio.Menu.Items;
using ralsaLio.Utils;
using Prism.Events;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ralsaLio.Menu.ItemCollections
{
	internal abstract class OpenedCompanyMenuItemCollectionBase : MenuItemCollectionBase
	{
		/// <summary>
		/// Kept so that Finalize can unsubscribe; these tokens are set only in Initialize.
		/// </summary>
		private SubscriptionToken adminExistsChangedEventToken;
		private SubscriptionToken userIsAdminChangedToken;

		/// <summary>
		/// Single cached instances, so Contains and Remove find the exact objects that were
		/// inserted.
		/// </summary>
		private readonly ReportsMenuItem reportsMenuItem = new ReportsMenuItem();
		private readonly DocumentsMenuItem documentsMenuItem = new DocumentsMenuItem();

		private bool isReportsAndDocumentsItemVisible = false;
		private bool IsReportsAndDocumentsItemVisible
		{
			get { return this.isReportsAndDocumentsItemVisible; }
			set
			{
				// An unchanged value returns early, so no notification is raised and the list is
				// not edited.
				if (this.isReportsAndDocumentsItemVisible == value)
					return;

				this.isReportsAndDocumentsItemVisible = value;
				this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.IsReportsAndDocumentsItemVisible)));
			}
		}

		protected override IEnumerable<IMenuItem> GetTopMenuItems()
		{
			yield return new CashBoxMenuItem();
			yield return new DelayedDocumentsMenuItem();
			yield return new StocksMenuItem();
			yield return new AddressBookMenuItem();

			// This only matters on the first fill; later changes go through OnPropertyChanged.
			if (this.IsReportsAndDocumentsItemVisible)
			{
				yield return this.reportsMenuItem;
				yield return this.documentsMenuItem;
			}

			yield return new SynchronizationMenuItem();
			yield return new HardwareMenuItem();
			yield return new SettingsMenuItem();
		}

		internal override void Initialize()
		{
			// visibility of menu item depends on 'AgendaHistorySecured' app setting
			this.SetItemsVisibility();

			// watch out for changes in 'AgendaHistorySecured' app setting
			this.adminExistsChangedEventToken = EventSystem.Subscribe<AdminExistsChangedEvent>(OnAdminExistsChanged, ThreadOption.PublisherThread);
			this.userIsAdminChangedToken = EventSystem.Subscribe<UserIsAdminChangedEvent>(OnUserIsAdminChanged, ThreadOption.PublisherThread);

			base.Initialize();
		}

		public override void Finalize()
		{
			base.Finalize();

			EventSystem.Unsubscribe<AdminExistsChangedEvent>(this.adminExistsChangedEventToken);
			EventSystem.Unsubscribe<UserIsAdminChangedEvent>(this.userIsAdminChangedToken);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// An empty list means Initialize has not filled it yet, and GetTopMenuItems will add
			// the items itself.
			if (e.PropertyName == nameof(this.IsReportsAndDocumentsItemVisible) && this.Any())
			{
				// reports menu item
				if (this.IsReportsAndDocumentsItemVisible)
				{
					bool containsReportsMenuItem = this.Contains(this.reportsMenuItem);
					if (containsReportsMenuItem == false)
					{
						// Indices 4 and 5 follow the four fixed items above, which matches their
						// order in GetTopMenuItems.
						this.Insert(4, this.reportsMenuItem);
					}

					bool containsDocumentsMenuItem = this.Contains(this.documentsMenuItem);
					if (containsDocumentsMenuItem == false)
					{
						this.Insert(5, this.documentsMenuItem);
					}
				}
				else
				{
					this.Remove(this.reportsMenuItem);
					this.Remove(this.documentsMenuItem);
				}
			}
		}

		private void OnAdminExistsChanged()
		{
			this.SetItemsVisibility();
		}

		private void OnUserIsAdminChanged()
		{
			this.SetItemsVisibility();
		}

		private void SetItemsVisibility()
		{
			// A missing settings object counts as false, which hides both items.
			bool show = CompanyCacheProvider.Settings?.AgendaHistorySecured ?? false;

			this.IsReportsAndDocumentsItemVisible = show;
		}
	}
}
