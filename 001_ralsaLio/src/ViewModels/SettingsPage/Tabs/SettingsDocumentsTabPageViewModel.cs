/*
 * Backs the documents settings tab. It keeps a default operation for the company, chosen from a
 * list that is loaded once and starts with a "not selected" placeholder whose PhId is -1. The
 * selection lives in this view model, not in the company record. The dirty check compares the two,
 * and saving the view-model state writes the selection back and publishes an active-company event.
 * A local "issued used" flag decides whether `Settings.Issued` survives cleanup and save.
 * Validation requires non-blank sale voucher item text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.DefaultSellingPrice;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.SettingsPage.Tabs;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.SettingsPage.Tabs
{
    [BindViewModelToView(typeof(SettingsDocumentsTabPage))]
    public class SettingsDocumentsTabPageViewModel : SettingsTabPageViewModelBase
    {
        #region Properties

        /// <summary>
        /// Editing is possible only when the sync type is not the MPohoda one and the parent page
        /// is editable.
        /// </summary>
        public bool IsDocumentsSettingsEnabled => !IsMPohodaSyncType && ParentViewModel.IsEditable;

        /// <summary>
        /// The count must exceed 1 because index 0 is always the placeholder, so a list with only
        /// the placeholder keeps the picker hidden.
        /// </summary>
        public bool IsOperationVisible => Operations != null && (Operations.Count > 1 && Settings.IsOperationUsed);
         
        public List<Operation> Operations
        {
            get
            {
                // The list is built on first access and then reused, so operations added or
                // deleted later in the repository are not reflected for the life of this instance.
                if (operations == null)
                {
                    operations =  ContainerProvider
                        .Resolve<OperationRepository>()
                        .GetQuery(DeletedRecord.Without)
                        .OrderBy(i => i.Code, StringComparer.CurrentCultureIgnoreCase)
                        .ToList();
                    // The placeholder at index 0 lets the user pick "none". `SaveDefaultOperation`
                    // maps its -1 to a null company operation, and `IsFormDirty` maps a null
                    // company operation back to -1.
                    operations.Insert(0, new Operation { PhId = -1, Code = Strings.NotSelected });
                }

                return operations;
            }
        }

        public bool IsOperationEditable => !IsBusy 
                                           && !IsMPohodaSyncType 
                                           && ParentViewModel.IsEditable;

        public string SaleVoucherDefaultPaymentMethodName
        {
            get
            {
                // When the service returns no method, an empty string is cached, so the service is
                // queried at most once per instance.
                return saleVoucherDefaultPaymentMethodName 
                    ?? (saleVoucherDefaultPaymentMethodName = ContainerProvider.Resolve<PaymentMethodService>().GetSaleVoucherDefaultPaymentMethod()?.Name ?? string.Empty);
            }
        }

        public string OtherAgendasDefaultPaymentMethodName
        {
            get
            {
                return otherAgendasDefaultPaymentMethodName 
                       ?? (otherAgendasDefaultPaymentMethodName = ContainerProvider.Resolve<PaymentMethodService>().GetOtherAgendasDefaultPaymentMethod()?.Name ?? string.Empty);
            }
        }

        public IEnumerable<ComboListItem> PayerTypeList => Lists.PayerTypes();
        public IEnumerable<ComboListItem> UnitPriceTypeList => Lists.UnitPriceTypes();
        public IEnumerable<ComboListItem> VatRatesList => Lists.VatRates();

        /// <summary>
        /// True only for a VAT payer whose settings page is editable.
        /// </summary>
        public bool IsCompanyPayerType => ParentViewModel.Company.PayerType == PayerType.VatPayer && ParentViewModel.IsEditable;

        public int? SelectedOperationPhId
        {
            // Until the user picks something, the value is recomputed from the company on every
            // read. For example, company operation 5 gives 5 while operation 5 is in the list, and
            // gives -1 once it has been deleted.
            get => selectedOperationPhId ?? GetSelectedOperationPhId();
            set
            {
                if (selectedOperationPhId == value)
                    return;
                selectedOperationPhId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts as whether `Settings.Issued` has text. Clearing it causes `Issued` to be nulled
        /// before save.
        /// </summary>
        public bool IsIssuedUsed
        {
            get => isIssuedUsed;
            set
            {
                if (isIssuedUsed == value)
                    return;
                isIssuedUsed = value;
                RaisePropertyChanged();
            }
        }

        public string DefaultSellingPriceName
        {
            // Resolved by the current sync type. A null code is not cached, so a missing selling
            // price triggers a new lookup on every read.
            get => defaultSellingPriceName
                   ?? (defaultSellingPriceName =
                       ContainerProvider.Resolve<IDefaultSellingPriceService>(Settings.SyncType)
                           .GetDefaultOrBasicSellingPrice()?.Code);
        }

        #endregion
        
        private List<Operation> operations;
        private string saleVoucherDefaultPaymentMethodName;
        private string otherAgendasDefaultPaymentMethodName;
        private int? selectedOperationPhId;
        private bool isIssuedUsed;
        private string defaultSellingPriceName;

        public SettingsDocumentsTabPageViewModel(SettingsPageViewModel parentViewModel) : base(parentViewModel)
        {
        }

        #region Overrides

        public override bool IsFormDirty
        {
            get
            {
                if (base.IsFormDirty)
                    return true;

                // A null company operation is treated as -1. A null operation with the placeholder
                // selected is therefore clean, while operation 5 with the placeholder selected is
                // dirty.
                if ((ParentViewModel.Company.Operation ?? -1) != SelectedOperationPhId)
                    return true;

                return false;
            }
        }

        public override async Task InitializeForm()
        {
            await base.InitializeForm();
            // Runs after base initialization so the flag reflects the `Settings` the base has set
            // up.
            IsIssuedUsed = GetIsIssuedUsed();
        }

        public override Task ExecuteSaveViewModelState()
        {
            // For this tab, the only view-model state written here is the company's default
            // operation.
            return SaveDefaultOperation();
        }

        public override void OnParentPropertyChanged(string propertyName)
        {
            base.OnParentPropertyChanged(propertyName);
            // When the parent replaces its `Settings` object, the issued flag is re-derived from
            // the new object.
            if (propertyName == nameof(ParentViewModel.Settings))
            {
                IsIssuedUsed = GetIsIssuedUsed();
            }
            else if (propertyName == nameof(IsBusy))
            {
                // `IsOperationEditable` depends on `IsBusy`, so bindings need a separate
                // notification when the parent's busy state changes.
                RaisePropertyChanged(nameof(IsOperationEditable));
            }
        }

        public override void CleanUnintendedSettingsChanges(Settings dbSettings)
        {
            base.CleanUnintendedSettingsChanges(dbSettings);
            // Drops any `Issued` text kept in settings while the issued option is off.
            CleanUnintededIssuedChange();
        }

        public override void PrepareSettingsBeforeSave()
        {
            base.PrepareSettingsBeforeSave();
            CleanUnintededIssuedChange();
        }

        public override void ValidateSettingsBeforeSave(StringBuilder message)
        {
            // A value made only of whitespace counts as missing.
            if (string.IsNullOrWhiteSpace(Settings.SaleVoucherItemText))
            {
                message.ExtendText(Strings.SaleVoucherItemTextMustBeFilled);
                SetSettingsInvalidValueIfDefault(SettingsInvalidValue.SaleVoucherItemText);
            }
        }
        
        public override async Task OnSettingsPropertyChanged(string propertyName)
        {
            await base.OnSettingsPropertyChanged(propertyName);

            // The notice is shown only when child printing is switched off, not when it is
            // switched on.
            if (propertyName == nameof(Settings.IsStockItemChildPrintingAllowed) 
                && !Settings.IsStockItemChildPrintingAllowed)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.ChildPrintingDisabled, Strings.Ok);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the company's operation only if it is among the non-deleted operations.
        /// Otherwise it returns the placeholder's -1.
        /// </summary>
        private int GetSelectedOperationPhId()
        {
            int result = -1;

            if (ParentViewModel.Company.Operation != null
                && Operations.Any(i => i.PhId == ParentViewModel.Company.Operation.Value))
            {
                result = ParentViewModel.Company.Operation.Value;
            }

            return result;
        }

        private void CleanUnintededIssuedChange()
        {
            if (!IsIssuedUsed)
            {
                Settings.Issued = null;
            }
        }

        private Task SaveDefaultOperation()
        {
            // Uses the same -1 substitution as `IsFormDirty`. When nothing changed, there is no
            // database write and no event.
            if ((ParentViewModel.Company.Operation ?? -1) != SelectedOperationPhId)
            {
                // The placeholder's -1 is stored as null, meaning no default operation.
                ParentViewModel.Company.Operation = SelectedOperationPhId == -1 ? (int?)null : SelectedOperationPhId;
                ContainerProvider.Resolve<CompanyRepository>().InsertOrUpdate(ParentViewModel.Company);

                // Published after the update so that listeners on the active company see the new
                // default operation.
                EventSystem.Publish<ActiveCompanyChangedEvent>();
            }

            return Task.CompletedTask;
        }

        private bool GetIsIssuedUsed()
        {
            // Null settings or an empty `Issued` both give false.
            return !string.IsNullOrEmpty(Settings?.Issued);
        }

        #endregion
    }
}
