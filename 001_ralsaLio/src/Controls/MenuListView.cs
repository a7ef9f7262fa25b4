/*
 * Side-menu list that builds its entries once from company settings, then keeps the Reports and
 * Documents entries in step with admin-rights changes. The constructor subscribes to
 * UserIsAdminChangedEvent and builds an ObservableCollection of menu items. It binds that
 * collection as ItemsSource, with a MenuCell template bound to each item's Title and IconSource.
 * Entries that may be added or removed later are created lazily and kept in fields, so the same
 * instance can be found in the collection and removed again. ClearInstance unsubscribes the token
 * stored by the constructor.
 */
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.Utils.Menu;
using ralsaLio.Views;
using ralsaLio.Views.Documents;
using ralsaLio.Views.Hardware;
using ralsaLio.Views.Reports;
using Velsara.Common.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using MenuItem = ralsaLio.Utils.Menu.MenuItem;

namespace ralsaLio.Controls
{
#pragma warning disable CA1001 // Types that own disposable fields should be disposable
    public class MenuListView : ListView, IClearInstance
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
    {
        #region Private Members

        /// <summary>
        /// Kept so ClearInstance can unsubscribe exactly the subscription made in the constructor.
        /// </summary>
        private readonly Prism.Events.SubscriptionToken userIsAdminChangedToken;
        /// <summary>
        /// Backing fields for the lazily built items below; each is created once and reused, which
        /// lets the insert and remove helpers find it in MenuInstance.
        /// </summary>
        private MenuItem delayedDocumentsItem;
        private MenuItem addressBookItem;
        private MenuItem reportsItem;
        private MenuItem documentsItem;

        #endregion Private Members

        #region Public Properties

        public List<IClearInstance> ChildClearInstances { get; set; }

        /// <summary>
        /// Live collection bound as ItemsSource, so later inserts and removals appear in the list
        /// without rebinding.
        /// </summary>
        public ObservableCollection<MenuItem> MenuInstance { get; set; }

        /// <summary>
        /// Created on first read and then returned as the same instance on every later read.
        /// </summary>
        public MenuItem DelayedDocumentsItem =>
            delayedDocumentsItem ??= new MenuItem
            {
                Title = Strings.DelayedDocuments,
                IconSource = ImageConstants.Delayed,
                TargetType = typeof(DelayedDocumentsListPage)
            };

        private MenuItem AddressBookItem =>
            addressBookItem ??= new MenuItem
            {
                Title = Strings.AddressBook,
                IconSource = ImageConstants.AddressBook,
                TargetType = typeof(AddressBookPage)
            };

        /// <summary>
        /// Reused instance, so HandleIsAdminChanged can detect whether it is already shown and
        /// remove it.
        /// </summary>
        private MenuItem ReportsItem =>
            reportsItem ??= new MenuItem
            {
                Title = Strings.Reports,
                IconSource = ImageConstants.Reports,
                TargetType = typeof(ReportsPage)
            };

        private MenuItem DocumentsItem =>
            documentsItem ??= new MenuItem
            {
                Title = Strings.Documents,
                IconSource = ImageConstants.Documents,
                TargetType = typeof(DocumentsPage)
            };

        /// <summary>
        /// False when Settings is null, because the null-conditional yields null, which does not
        /// equal MPohoda.
        /// </summary>
        private bool IsMPohodaSyncType =>
            CompanyCacheProvider.Settings?.SyncType == SyncTypeEnum.MPohoda;

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// With isInitialization true the menu holds only Intro and About, plus Logoff under
        /// mPohoda sync; with false it holds the full menu.
        /// </summary>
        public MenuListView(bool isInitialization) : base(ListViewCachingStrategy.RetainElement)
        {
            userIsAdminChangedToken = EventSystem.Subscribe<UserIsAdminChangedEvent>(HandleIsAdminChanged);

            MenuInstance = CreateMenuStructure(isInitialization);
            ItemsSource = MenuInstance;
            VerticalOptions = LayoutOptions.FillAndExpand;
            RowHeight = 50;
            BackgroundColor = Color.Transparent;
            SeparatorVisibility = SeparatorVisibility.None;

            var dataTemplate = new DataTemplate(typeof(MenuCell));
            dataTemplate.SetBinding(TextCell.TextProperty, nameof(MenuItem.Title));
            dataTemplate.SetBinding(ImageCell.ImageSourceProperty, nameof(MenuItem.IconSource));
            ItemTemplate = dataTemplate;
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Example: with history secured and a non-mPohoda sync type, the order is Cash box,
        /// Delayed documents, Stock items, Address book, Reports, Documents, Synchronization,
        /// Hardware, Settings, Backup, Lock, About, giving 12 items. Under mPohoda sync, Backup and
        /// Lock are left out and Logoff follows About.
        /// </summary>
        private ObservableCollection<MenuItem> CreateMenuStructure(bool isInitialization)
        {
            var menuInstance = new ObservableCollection<MenuItem>();

            if (!isInitialization)
            {
                menuInstance.Add(new MenuItem
                {
                    Title = Strings.CashBox,
                    IconSource = ImageConstants.Cashbox,
                    TargetType = typeof(CashBoxPage)
                });

                menuInstance.Add(DelayedDocumentsItem);

                menuInstance.Add(new MenuItem
                {
                    Title = Strings.StockItems,
                    IconSource = ImageConstants.StockItems,
                    TargetType = typeof(StockItemsListPage)
                });

                menuInstance.Add(AddressBookItem);

                // Reports and Documents must sit directly after Address book, because
                // HandleIsAdminChanged reinserts them at the positions after it.
                if (CompanyCacheProvider.Settings.AgendaHistorySecured)
                {
                    menuInstance.Add(ReportsItem);
                    menuInstance.Add(DocumentsItem);
                }

                menuInstance.Add(new MenuItem
                {
                    Title = Strings.Synchronization,
                    IconSource = ImageConstants.Synchronization,
                    TargetType = typeof(SynchronizationPage)
                });

                menuInstance.Add(new MenuItem
                {
                    Title = Strings.Hardware,
                    IconSource = ImageConstants.Hardware,
                    TargetType = typeof(HardwarePage)
                });

                menuInstance.Add(new MenuItem
                {
                    Title = Strings.Settings,
                    IconSource = ImageConstants.Settings,
                    TargetType = typeof(SettingsPage)
                });

                if (!IsMPohodaSyncType)
                {
                    menuInstance.Add(new MenuItem
                    {
                        Title = Strings.Backup,
                        IconSource = ImageConstants.Backup,
                        TargetType = typeof(BackupPage)
                    });

                    menuInstance.Add(new MenuItem
                    {
                        Title = Strings.LockAplication,
                        IconSource = ImageConstants.Lock,
                        TargetType = typeof(LockPage)
                    });
                }
            }
            else
            {
                menuInstance.Add(new MenuItem
                {
                    Title = Strings.Intro,
                    IconSource = ImageConstants.Reports,
                    TargetType = typeof(InitPage)
                });
            }

            menuInstance.Add(new MenuItem
            {
                Title = Strings.About,
                IconSource = ImageConstants.Info,
                TargetType = typeof(AboutPage)
            });

            // Outside both branches, so the setup menu also gets Logoff under mPohoda sync.
            if (IsMPohodaSyncType)
            {
                menuInstance.Add(new MenuItem
                {
                    Title = Strings.Logoff,
                    IconSource = ImageConstants.Logout,
                    TargetType = typeof(LoginPage)
                });
            }

            return menuInstance;
        }

        /// <summary>
        /// Runs on every admin change and rereads the settings; null settings count as unsecured
        /// and remove both items.
        /// </summary>
        private void HandleIsAdminChanged()
        {
            var settings = CompanyCacheProvider.Settings;

            if (settings?.AgendaHistorySecured ?? false)
            {
                // Example: with Address book at index 3, Reports goes to 4 and Documents to 5; an
                // item that is already shown stays where it is.
                var addressBookItemIndex = MenuInstance.IndexOf(AddressBookItem);
                CheckIfMenuItemExistAndInsertToSpecifiedPosition(ReportsItem, addressBookItemIndex + 1);
                CheckIfMenuItemExistAndInsertToSpecifiedPosition(DocumentsItem, addressBookItemIndex + 2);
            }
            else
            {
                CheckIfMenuItemExistAndRemove(ReportsItem);
                CheckIfMenuItemExistAndRemove(DocumentsItem);
            }
        }

        /// <summary>
        /// Returns early when the item is already present, so repeated events never add duplicates.
        /// </summary>
        private void CheckIfMenuItemExistAndInsertToSpecifiedPosition(MenuItem menuItem, int index)
        {
            if (CheckIfMenuItemExists(menuItem))
                return;

            MenuInstance.Insert(index, menuItem);
        }

        private void CheckIfMenuItemExistAndRemove(MenuItem menuItem)
        {
            if (!CheckIfMenuItemExists(menuItem))
                return;

            MenuInstance.Remove(menuItem);
        }

        /// <summary>
        /// Matches with ==, which is why the item instances are cached instead of built anew.
        /// </summary>
        private bool CheckIfMenuItemExists(MenuItem menuItem) =>
            MenuInstance.Any(x => x == menuItem);

        /// <summary>
        /// Call when the control is discarded, to drop the event subscription taken in the
        /// constructor.
        /// </summary>
        public void ClearInstance()
        {
            EventSystem.Unsubscribe<UserIsAdminChangedEvent>(userIsAdminChangedToken);
        }

        #endregion Private Methods
    }
}
