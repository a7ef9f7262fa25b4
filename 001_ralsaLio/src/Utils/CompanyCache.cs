/*
 * Caches the active company, its settings, the selected printer and two default payment method
 * ids, loading each from its repository or service on first read. Events drive invalidation: each
 * change event clears the matching field so the next read reloads it. An active company change
 * cascades by publishing the settings event and both payment id events. A settings change also
 * clears the printer, so switching company refreshes every cached value.
 */
using System;
using ralsaLio.Events;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Utils
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class CompanyCache
    {
        private Settings settings;
        private Company company;
        private Printer printer;
        private Guid? saleVouchersDefaultPaymentId;
        private Guid? otherAgendasDefaultPaymentId;
        
        /// <summary>
        /// Subscribes in the constructor, so invalidation works from the moment the instance is
        /// created.
        /// </summary>
        public CompanyCache()
        {
            EventSystem.Subscribe<ActiveCompanyChangedEvent>(OnActiveCompanyChanged);
            EventSystem.Subscribe<SettingsChangedEvent>(OnSettingsChanged);
            EventSystem.Subscribe<PrinterChangedEvent>(OnPrinterChanged);
            EventSystem.Subscribe<SaleVouchersDefaultPaymentIdChangedEvent>(OnSaleVouchersDefaultPaymentIdChanged);
            EventSystem.Subscribe<OtherAgendasDefaultPaymentIdChangedEvent>(OnOtherAgendasDefaultPaymentIdChanged);
        }
        
        private void OnPrinterChanged()
        {
            printer = null;
        }

        private void OnSettingsChanged()
        {
            settings = null;
            // Called with the now-null settings field, not with freshly loaded settings.
            UserProvider.SetExistsAdmin(settings);
            // The printer is chosen by a settings value, so it is reloaded as well.
            printer = null;
        }

        private void OnActiveCompanyChanged()
        {
            company = null;
            // Settings, the default payment ids and, through the settings event, the printer all
            // depend on the company, so they are cleared too.
            EventSystem.Publish<SettingsChangedEvent>();
            EventSystem.Publish<OtherAgendasDefaultPaymentIdChangedEvent>();
            EventSystem.Publish<SaleVouchersDefaultPaymentIdChangedEvent>();
        }

        private void OnSaleVouchersDefaultPaymentIdChanged()
        {
            saleVouchersDefaultPaymentId = null;
        }

        private void OnOtherAgendasDefaultPaymentIdChanged()
        {
            otherAgendasDefaultPaymentId = null;
        }

        public Settings Settings
        {
            get
            {
                // Without an active company unit nothing is loaded and null is returned. The next
                // read tries again.
                if (settings == null && ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit != null)
                {
                    settings = ContainerProvider.Resolve<SettingsRepository>().GetActiveCompanySettings();
                    UserProvider.SetExistsAdmin(settings);
                }

                return settings;
            }
        }

        public Company ActiveCompany
        {
            get
            {
                if (company == null && ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit != null)
                {
                    company = ContainerProvider.Resolve<CompanyRepository>().GetActiveCompany();
                }

                return company;
            }
        }

        public Printer Printer
        {
            get
            {
                if (printer == null)
                {
                    printer = ContainerProvider.Resolve<PrinterRepository>().Get(Settings.SelectedPrinterId);
                    if (printer == null)
                    {
                        ExceptionService.LogException(
                            new Exception($"Printer with ID {Settings.SelectedPrinterId:D} not found in DB."));
                        // If the saved printer id is not in the database, the miss is logged and
                        // the first printer row is used instead. An empty table throws.
                        printer = ContainerProvider.Resolve<PrinterRepository>().GetQuery().FirstOrDefault();
                        if (printer == null)
                        {
                            throw new Exception("Table Printer is empty.");
                        }
                    }
                }

                return printer;
            }
        }

        public Guid? SaleVouchersDefaultPaymentId
        {
            // The ??= assigns only when the field is null, so a service that returns null is asked
            // again on every read.
            get => saleVouchersDefaultPaymentId ??= ContainerProvider.Resolve<SaleVouchersDefaultPaymentMethodService>().GetDefaultPaymentMethodGuidForCache();
        }

        public Guid? OtherAgendasDefaultPaymentId
        {
            get => otherAgendasDefaultPaymentId ??= ContainerProvider.Resolve<OtherAgendasDefaultPaymentMethodService>().GetDefaultPaymentMethodGuidForCache();
        }
    }
}
