/*
 * Backs the page that edits a single sale document item, working on a copy while keeping the
 * passed-in item for comparison. OnNavigatedTo takes the item, stock template, warehouse
 * divisions, document and available quantity from the navigation parameters, then raises the
 * derived properties the page binds to. PropertyChanged handlers on the item and on Settings
 * re-raise the dependent flags and colors, so enable, color and validity bindings follow every
 * edit. IsItemQuantityValid checks stock, reservation, service and warehouse rules and writes
 * ValidatorMessage, and the save command observes it. Saving either recalculates the item or flags
 * a long-press edit, then hands the result back through navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Extensions;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using ralsaLio.ViewModels.Interfaces;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using static ralsaLio.Constants.UIConstants.Colors;

namespace ralsaLio.ViewModels
{
	/// <summary>
	/// Several getters dereference DocumentItem without a null check, so DocumentItem must hold an
	/// instance from construction onward.
	/// </summary>
	public class DocumentItemEditPageViewModel :  BindableBase, INavigatedAware, IDirtyFlagSupport, IViewModelWithNavigationService
	{
		/// <summary>
		/// Delegates for the two PropertyChanged subscriptions, created once in the constructor and
		/// passed to WeakRefEventAggregator.AddHandler; these fields hold a reference to each
		/// delegate for as long as the view model exists.
		/// </summary>
		private readonly Action<object, System.ComponentModel.PropertyChangedEventArgs> documentItemPropertyChangedAction;
		private readonly Action<object, System.ComponentModel.PropertyChangedEventArgs> settingsPropertyChangedAction;
		/// <summary>
		/// Child stock items of a complet, each paired with its available quantity; filled only for
		/// complets opened with LongPressUsed and a Document parameter, otherwise left empty.
		/// </summary>
		private      List<Tuple<StockItem, decimal>> childStockItemsWithAvailableQuantity;
		private      Document                        document;
		private      DocumentItem                    documentItem;
		private      bool                            isDocumentTextEmpty;
		private      bool                            isUnitPriceValid;
		private      bool                            isQuantityValid;
		private      bool                            isDiscountPercentageValid;
		private      bool                            isVatPayer;
		private      bool                            isQuantityEditable;
		/// <summary>
		/// Null means the warehouse rule has not been looked up yet; once a stock item is resolved
		/// the answer is cached here and never reset.
		/// </summary>
		private      bool?                           isNegativeQuantityAllowedInWarehouseDivision;
		private      string                          validatorMessage;
		private      StockItem                       itemTemplate;
		private      bool                            isCompletOrSuite;
		private      bool                            longPressUsed;
		public INavigationService NavigationService { get; }

		private List<Tuple<StockItem, decimal>> ChildStockItemsWithAvailableQuantity
		{
			// Created on first read, so callers always receive a list and never null.
			get { return childStockItemsWithAvailableQuantity ?? ( childStockItemsWithAvailableQuantity = new List<Tuple<StockItem, decimal>>() ); }
			set { childStockItemsWithAvailableQuantity = value; }
		}

		/// <summary>
		/// Rebuilt from the child list on every read, so it always reflects the latest loaded child
		/// quantities.
		/// </summary>
		private List<CompletLimit> CompletLimits
		{
			get
			{
				var completLimits = new List<CompletLimit>();
				if( ChildStockItemsWithAvailableQuantity != null && DocumentItem != null )
				{
					return StockItemsQuantityHelper.GetCompletLimits( ChildStockItemsWithAvailableQuantity );
				}

				return completLimits;
			}
		}

		public DocumentItem DocumentItem
		{
			get { return documentItem; }
			// The value must not be null, because the setter dereferences it at once.
			set
			{
				documentItem = value;
				// Each assignment attaches the handler to the newly assigned item, so edits to its
				// Text, Quantity, EetItemType and zero-VAT flag reach
				// OnDocumentItemPropertyChanged.
				documentItem.PropertyChanged += Events.WeakEvents.WeakRefEventAggregator.AddHandler<System.ComponentModel.PropertyChangedEventHandler>( DocumentItem, documentItemPropertyChangedAction );
				// When the EET item type forces zero VAT, the real rate is parked in
				// VatRateUnforced: a VatRate of 21 becomes 0 with 21 stored, ready to be restored
				// when the flag clears.
				if( DocumentItem.IsZeroVatRateSetByEetItemType )
				{
					VatRateUnforced               = documentItem.VatRate;
					documentItem.VatRate = 0;
				}

				RaisePropertyChanged( "DocumentItem" );
				RaisePropertyChanged( "IsEetItemTypeEditable" );
				RaisePropertyChanged( "IsVatSwitchAndPickerEnabled" );
			}
		}

		public bool IsDocumentItemTextEmpty
		{
			get { return isDocumentTextEmpty; }
			set
			{
				isDocumentTextEmpty = value;
				RaisePropertyChanged( "IsDocumentItemTextEmpty" );
			}
		}
		public bool IsUnitPriceValid
		{
			get { return isUnitPriceValid; }
			set
			{
				isUnitPriceValid = value;
				RaisePropertyChanged( "IsUnitPriceValid" );
				// The entry color is derived from this flag, so it is raised too to repaint the
				// entry.
				RaisePropertyChanged( "ColorOfUnitPriceEntry" );
			}
		}
		public bool IsQuantityValid
		{
			get { return isQuantityValid; }
			set
			{
				isQuantityValid = value;
				RaisePropertyChanged( "IsQuantityValid" );
				RaisePropertyChanged( "ColorOfQuantitydEntry" );
			}
		}
		public bool IsDiscountPercentageValid
		{
			get { return isDiscountPercentageValid; }
			set
			{
				isDiscountPercentageValid = value;
				RaisePropertyChanged( "IsDiscountPercentageValid" );
				RaisePropertyChanged( "ColorOfDiscountPercentageEntry" );
			}
		}

		/// <summary>
		/// The string "ColorOfQuantitydEntry" raised elsewhere must match this property name
		/// exactly; renaming one without the other stops the color from updating.
		/// </summary>
		public Color ColorOfQuantitydEntry => GetEntryColor( IsQuantityEditable, IsQuantityValid );

		public Color ColorOfUnitPriceEntry => GetEntryColor( IsUnitPriceEntryEnabled, IsUnitPriceValid );
		
		public Color ColorOfDiscountPercentageEntry => GetEntryColor( Settings.ChangePriceSecured, IsDiscountPercentageValid );

		/// <summary>
		/// Disabled takes precedence over invalid: a disabled entry stays grey even when its value
		/// fails validation; only an enabled, invalid entry turns red.
		/// </summary>
		private Color GetEntryColor( bool isEntryEnabled, bool isEntryValid )
		{
			if( !isEntryEnabled )
			{
				return UIConstants.Colors.LightGreyTextColor;
			}

			if( !isEntryValid )
			{
				return Color.Red;
			}

			return Color.Black;
		}

		public IEnumerable<ComboListItem> VatRatesList { get; set; }

		public List<ComboListItem> EetItemTypesList => Lists.EetComboListItems;

		/// <summary>
		/// Requires a stock template. IsItemTextFocused requires the opposite, so the two can never
		/// both be true.
		/// </summary>
		public bool IsItemQuantityFocused
		{
			get
			{
				if( IsDocumentItemSet )
				{
					if( DocumentItem.ItemTemplateId.HasValue )
					{
						return IsQuantityEditable;
					}
				}

				return false;
			}
		}

		public bool IsItemTextFocused
		{
			get
			{
				if( IsDocumentItemSet )
				{
					return !DocumentItem.ItemTemplateId.HasValue;
				}

				return false;
			}
		}

		/// <summary>
		/// Set to true only once OnNavigatedTo receives a DocumentItem parameter; until then both
		/// focus properties return false.
		/// </summary>
		public bool        IsDocumentItemSet   { get; set; }
		/// <summary>
		/// Set by the page while it is shown.
		/// </summary>
		public bool        IsActive            { get; set; }
		/// <summary>
		/// The instance passed in by the caller. IsFormDirty and OnCloseAppRequested compare
		/// against or restore from it; edits go to the copy in DocumentItem.
		/// </summary>
		public DocumentItem OriginalDocumentItem { get; set; }

		private bool IsVatPayer
		{
			get { return isVatPayer; }
			// Raises only on a real change, so repeated assignments do not refresh the VAT switch
			// binding.
			set
			{
				if( isVatPayer != value )
				{
					isVatPayer = value;
					RaisePropertyChanged( "IsVatSwitchAndPickerEnabled" );
				}
			}
		}
		/// <summary>
		/// Free items with no template type and service items allow text edits; every other stock
		/// type locks the text.
		/// </summary>
		public bool IsTextEditable => DocumentItem.ItemTemplateType == null || DocumentItem.ItemTemplateType == (int)StockItemType.Service;

		public bool IsQuantityEditable
		{
			get { return isQuantityEditable; }
			set
			{
				isQuantityEditable = value;
				RaisePropertyChanged( "IsQuantityEditable" );
				RaisePropertyChanged( "IsItemQuantityFocused" );
				RaisePropertyChanged( "ColorOfQuantitydEntry" );
			}
		}
		/// <summary>
		/// Taken from the "AvailableQuantity" navigation parameter; stays 0 when that parameter is
		/// absent.
		/// </summary>
		private decimal OriginalAvailableQuantity { get; set; }

		/// <summary>
		/// For non-complet types the result always has a value: available 5 with quantity 3 gives
		/// 2, and quantity 7 gives -2, which IsItemQuantityValid may then reject.
		/// </summary>
		private decimal? AvailableQuantity
		{
			get
			{
				// Complets derive availability from their children through the helper, using the
				// current quantity.
				if( DocumentItem.ItemTemplateType == (int)StockItemType.Complet || DocumentItem.ItemTemplateType == (int)StockItemType.CompletWithChildQuantity )
				{
					return StockItemsQuantityHelper.GetAvailableQuantityOfCompletOrSuite(
						ChildStockItemsWithAvailableQuantity, DocumentItem.Quantity );
				}

				return OriginalAvailableQuantity - DocumentItem.Quantity;
			}
		}


		/// <summary>
		/// Returns an empty string when no availability can be computed.
		/// </summary>
		public string AvailableQuantityText
		{
			get
			{
				if(!AvailableQuantity.HasValue)
				{
					return string.Empty;
				}
				return AvailableQuantity.Value.ToCzString( 4, 2, false );
			}
		}

		/// <summary>
		/// Unknown stock status hides the value. Non-stock items are shown only when they are
		/// complets not yet in the document. Any remaining item is shown when it has a template
		/// type other than Service.
		/// </summary>
		public bool IsAvailableQuantityVisible
		{
			get
			{
				if( !DocumentItem.IsStockItem.HasValue )
				{
					return false;
				}

				if ( ! DocumentItem.IsStockItem.Value )
				{
					if ( DocumentItem.ItemTemplateType != (int)StockItemType.Complet &&
					     DocumentItem.ItemTemplateType != (int)StockItemType.CompletWithChildQuantity )
					{
						return false;
					}

					if ( IsDocumentItemInDocument )
					{
						if ( DocumentItem.ItemTemplateType == (int)StockItemType.Complet ||
						     DocumentItem.ItemTemplateType == (int)StockItemType.CompletWithChildQuantity )
						{
							return false;
						}
					}
				}

				if( DocumentItem.ItemTemplateType.HasValue && DocumentItem.ItemTemplateType != (int)StockItemType.Service )
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Allows negative stock by default in three cases: no template, stock item not found, or
		/// division not found in Divisions. Without a template the answer is not cached. Duplicate
		/// Ids in Divisions make SingleOrDefault throw.
		/// </summary>
		private bool IsNegativeQuantityAllowedInWarehouseDivision
		{
			get
			{
				if(!isNegativeQuantityAllowedInWarehouseDivision.HasValue)
				{
					if(DocumentItem?.ItemTemplateId == null)
					{
						return true;
					}

					StockItem stockItem = ContainerProvider.Resolve<StockItemRepository>()
					    .Get( DocumentItem.ItemTemplateId.Value, DeletedRecord.Without );
					if( stockItem == null )
					{
						isNegativeQuantityAllowedInWarehouseDivision = true;
						return isNegativeQuantityAllowedInWarehouseDivision.Value;
					}
					var warehouseDivision = Divisions?.SingleOrDefault( wd => wd.Id.Equals( stockItem.WarehouseDivisionId ) );
					isNegativeQuantityAllowedInWarehouseDivision = ( warehouseDivision == null ||
					                                                 warehouseDivision.AllowNegativeStockQuantity );
					return isNegativeQuantityAllowedInWarehouseDivision.Value;
				}

				return isNegativeQuantityAllowedInWarehouseDivision ?? true;

			}
		}
		
		/// <summary>
		/// The getter has a side effect: the first failing check writes its message to
		/// ValidatorMessage, while a pass leaves the previous message in place. The checks run in
		/// order and the first failure wins. Example: with PhReservedQuantity 2, available 5 and
		/// quantity 6, AvailableQuantity is -1, so the result is StockItemIsReserved even where
		/// negative stock is allowed.
		/// </summary>
		public bool IsItemQuantityValid
		{
			get
			{
				// Items whose availability is hidden are never blocked.
				if ( !IsAvailableQuantityVisible )
				{
					return true;
				}

				// Suites always pass.
				if ( DocumentItem.ItemTemplateType.HasValue &&  DocumentItem.ItemTemplateType.Value == (int)StockItemType.Suite )
				{
					return true;
				}

				if( DocumentItem.ItemTemplateType.HasValue )
				{
					if( DocumentItem.ItemTemplateType.Value.In( (int)StockItemType.Complet, (int)StockItemType.CompletWithChildQuantity ) )
					{
						if( !StockItemsQuantityHelper.IsQuantityOfCompletValid( CompletLimits, DocumentItem.Quantity, Divisions ) )
						{
							ValidatorMessage = Strings.NotEnoughStockItemQuantity;
							return false;
						}
					}
				}

				// Reserved or serviced stock may not go below zero, regardless of the warehouse
				// division setting.
				if( ItemTemplate != null && ItemTemplate.PhReservedQuantity > 0 )
				{
					if( AvailableQuantity.HasValue && AvailableQuantity.Value < 0 )
					{
						ValidatorMessage = Strings.StockItemIsReserved;
						return false;
					}
				}

				if( ItemTemplate != null && ItemTemplate.ServicedQuantity > 0 )
				{
					if( AvailableQuantity.HasValue && AvailableQuantity.Value < 0 )
					{
						ValidatorMessage = Strings.StockItemIsUsedInService;
						return false;
					}
				}

				// These child checks run for every type; for non-complets the child list is empty
				// unless it was loaded in OnNavigatedTo.
				if( StockItemsQuantityHelper.HasCompletReservedChild( CompletLimits, DocumentItem.Quantity ) )
				{
					ValidatorMessage = Strings.StockItemIsReserved;
					return false;
				}

				if( StockItemsQuantityHelper.HasCompletServicedChild( CompletLimits, DocumentItem.Quantity ) )
				{
					ValidatorMessage = Strings.StockItemIsUsedInService;
					return false;
				}

				// A plain shortage is rejected only when the stock item's warehouse division
				// forbids negative quantities.
				if( AvailableQuantity.HasValue && AvailableQuantity.Value < 0 && !IsNegativeQuantityAllowedInWarehouseDivision )
				{
					ValidatorMessage = Strings.NotEnoughStockItemQuantity;
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// The constructor sets this to the shortage message, and it raises only on a real change.
		/// </summary>
		public string ValidatorMessage
		{
			get { return validatorMessage; }
			set
			{
				if( validatorMessage != value )
				{
					validatorMessage = value;
					RaisePropertyChanged( "ValidatorMessage" );
				}
			}
		}

		/// <summary>
		/// Set to true when navigation did not carry LongPressUsed. On save it selects
		/// recalculation, or else returning the item with the LongPressUsed flag.
		/// </summary>
		private bool IsDocumentItemInDocument { get; set; }

		private Settings Settings { get; }

		/// <summary>
		/// Comes from the "StockItem" parameter. Its reserved and serviced quantities feed
		/// validation, so the setter re-raises IsItemQuantityValid.
		/// </summary>
		private StockItem ItemTemplate
		{
			get { return itemTemplate; }
			set
			{
				itemTemplate = value;
				RaisePropertyChanged( "IsItemQuantityValid" );
			}
		}

		/// <summary>
		/// OnNavigatedTo sets this to true for the Complet and CompletWithChildQuantity template
		/// types.
		/// </summary>
		private bool IsCompletOrSuite
		{
			get { return isCompletOrSuite; }
			set
			{
				if( isCompletOrSuite != value )
				{
					isCompletOrSuite = value;
					RaisePropertyChanged( "IsUnitPriceEntryEnabled" );
					RaisePropertyChanged( "IsVatSwitchAndPickerEnabled" );
					RaisePropertyChanged( "IsEetItemTypeVisible" );
				}
			}
		}

		private bool LongPressUsed
		{
			get { return longPressUsed; }
			set
			{
				if( longPressUsed != value )
				{
					longPressUsed = value;
					RaisePropertyChanged( "IsUnitPriceEntryEnabled" );
					RaisePropertyChanged( "IsVatSwitchAndPickerEnabled" );
				}
			}
		}

		/// <summary>
		/// Price edits need ChangePriceSecured, and they are blocked only when the item is a
		/// complet and was opened by long press.
		/// </summary>
		public bool IsUnitPriceEntryEnabled => ( !IsCompletOrSuite || !LongPressUsed ) && Settings.ChangePriceSecured;

		public bool IsVatSwitchAndPickerEnabled
		{
			get
			{
				// Requires a VAT payer, the same complet and long-press rule, price edits allowed,
				// and an EET type that is neither a used-goods type nor Exempt.
				if( IsVatPayer
				    && ( !IsCompletOrSuite || !LongPressUsed )
				    && Settings.ChangePriceSecured
				    && DocumentItem.EetItemType.NotIn( EetItemType.UsedGoodsBasicVatRate, EetItemType.UsedGoodsFirstReducedVatRate, EetItemType.UsedGoodsSecondReducedVatRate, EetItemType.Exempt ) )
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Holds the item's real VAT rate while the EET type forces it to 0. Starts at 0.
		/// </summary>
		private int VatRateUnforced { get; set; }

		public bool IsDiscountEntryEnabled => Settings.ChangePriceSecured;

		/// <summary>
		/// Evaluated against the current time on every read.
		/// </summary>
		public bool IsEetItemTypeVisible => RalsaLioEetClient.IsEetUsed( DateTimeOffset.Now ) && !IsCompletOrSuite;

		public bool IsEetItemTypeEditable => !DocumentItem.ItemTemplateType.HasValue || DocumentItem.ItemTemplateType.NotIn( (int)StockItemType.Text, (int)StockItemType.Suite );

		/// <summary>
		/// Taken from the "Divisions" parameter. When it is null, negative stock counts as allowed.
		/// </summary>
		private List<WarehouseDivision> Divisions { get; set; }

		public DocumentItemEditPageViewModel( INavigationService navigationService )
		{
			documentItemPropertyChangedAction    = OnDocumentItemPropertyChanged;
			settingsPropertyChangedAction = OnSettingsPropertyChanged;
			NavigationService             = navigationService;
			// Settings are read from the company cache and subscribed before DocumentItem is
			// assigned below.
			Settings                      = CompanyCacheProvider.Settings;
			Settings.PropertyChanged      +=  Events.WeakEvents.WeakRefEventAggregator.AddHandler<System.ComponentModel.PropertyChangedEventHandler>( Settings, settingsPropertyChangedAction );
			VatRatesList                  = Lists.VatRates();
			// An empty item keeps the getters that dereference DocumentItem usable before
			// navigation supplies the real one.
			DocumentItem                  = new DocumentItem();
			IsVatPayer                    = CompanyCacheProvider.ActiveCompany.PayerType == PayerType.VatPayer;
			ValidatorMessage              = Strings.NotEnoughStockItemQuantity;
			// Prism re-evaluates CanExecute whenever either observed property name is raised.
			// Every RaisePropertyChanged("IsItemQuantityValid") therefore re-runs the validation.
			ModifyDocumentItemCommand = new DelegateCommand( ExecuteModifyDocumentItem, CanExecuteModifyDocumentItem )
				.ObservesProperty( () => IsDocumentItemTextEmpty )
				.ObservesProperty( () => IsItemQuantityValid );

			CancelModifyDocumentItemCommand = new DelegateCommand( ExecuteCancelModifyDocumentItem, CanExecuteCancelModifyDocumentItem );
		}

		private void OnDocumentItemPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			if( e.PropertyName == "Text" )
			{
				// The cast assumes the handler is attached only to DocumentItem instances, as the
				// DocumentItem setter does.
				var documentItem = (Models.Documents.SaleVoucher.DocumentItem)sender;
				IsDocumentItemTextEmpty = string.IsNullOrEmpty( documentItem.Text );
			}
			if( e.PropertyName == "Quantity" )
			{
				RaisePropertyChanged( "AvailableQuantityText" );
				RaisePropertyChanged( "IsItemQuantityValid" );
			}
			else if (e.PropertyName == "EetItemType" )
			{
				RaisePropertyChanged( "IsVatSwitchAndPickerEnabled" );
			}
			else if (e.PropertyName == "IsZeroVatRateSetByEetItemType" )
			{
				// Toggling the flag on stores the rate and forces 0, and the return skips the
				// restore. Toggling it off writes back the stored rate. For example, 15 is stored
				// and set to 0, and later 15 is restored.
				if( DocumentItem.IsZeroVatRateSetByEetItemType )
				{
					VatRateUnforced               = DocumentItem.VatRate;
					DocumentItem.VatRate = 0;
					return;
				}
					
				DocumentItem.VatRate = VatRateUnforced;
			}
		}

		private void OnSettingsPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			// Price-protection changes affect every entry's enabled state and color, so all of
			// them are refreshed.
			if( e.PropertyName == "ChangePriceSecured")
			{
				RaisePropertyChanged( "IsUnitPriceEntryEnabled" );
				RaisePropertyChanged( "IsVatSwitchAndPickerEnabled" );
				RaisePropertyChanged( "IsDiscountEntryEnabled" );
				RaisePropertyChanged( "ColorOfUnitPriceEntry" );
				RaisePropertyChanged( "ColorOfDiscountPercentageEntry");
			}
		}

		/// <summary>
		/// Resolves the services from the container on each call and fetches the selling price
		/// currently selected in SellingPriceService, excluding deleted records.
		/// </summary>
		private SellingPrice GetSelectedSellingPrice()
		{
			SellingPriceService     sellingPriceService     = ContainerProvider.Resolve<SellingPriceService>();
			SellingPriceRepository  sellingPriceRepository  = ContainerProvider.Resolve<SellingPriceRepository>();
			Guid                    selectedSellingPriceId  = sellingPriceService.GetSelectedSellingPriceId();
			SellingPrice selectedSellingPrice = sellingPriceRepository.Get( selectedSellingPriceId, DeletedRecord.Without );
			return selectedSellingPrice;
		}
		
		
		/// <summary>
		/// Quantity is editable only when the template's HasSerialNumber is exactly false. A
		/// serial-numbered item, or a stock item that cannot be found (null), locks the quantity.
		/// Free items stay editable.
		/// </summary>
		private void SetIfQuantityIsEditable()
		{
			if( DocumentItem?.ItemTemplateId != null )
			{
				StockItemService stockItemService = ContainerProvider.Resolve<StockItemService>();
				StockItem        stockItem        = stockItemService.GetStockItem( DocumentItem.ItemTemplateId.Value, null, true );
				IsQuantityEditable = stockItem?.HasSerialNumber == false;
			}
			else
			{
				IsQuantityEditable = true;
			}
		}

		
		
		public DelegateCommand ModifyDocumentItemCommand { get; set; }

		private bool CanExecuteModifyDocumentItem()
		{
			return !IsDocumentItemTextEmpty && IsItemQuantityValid;
		}

		/// <summary>
		/// The saved item starts as the same reference as DocumentItem. Only items already in the
		/// document are recalculated, using the document's date, or today's date when there is no
		/// document.
		/// </summary>
		private async void ExecuteModifyDocumentItem()
		{
			if( DocumentItem != null)
			{
				DocumentItem documentItemCalculated = DocumentItem;

				if( IsDocumentItemInDocument )
				{
					DocumentCalculationServiceProvider provider = DocumentCalculationServiceProvider.Instance;
					DocumentCalculationService calculationService = provider.CreateDocumentCalculationService( document?.Date.Date ?? DateTime.Today );
					documentItemCalculated = calculationService.RecalculateDocumentItem( documentItemCalculated );
					// A null result means the calculation went out of range: the user is warned
					// and stays on the page, and nothing is sent back.
					if( documentItemCalculated == null )
					{
						await DependencyService.Get<IDialogService>().ShowDialogAsync(
							Strings.Warning,
							Strings.Calculations_OutOfRange + " " + Strings.DocumentItemWasNotSaved, Strings.Ok );
						return;
					}
				}

				var paramsDictionary = new NavigationParameters {{"DocumentItem", documentItemCalculated}};

				// Long-press edits skip recalculation, and the returned parameters mark them so
				// the caller can tell them apart.
				if( !IsDocumentItemInDocument )
				{
					paramsDictionary.Add( "LongPressUsed", true );
				}

				await NavigationService.NavigateBackAsync( paramsDictionary );
			}
		}

		public DelegateCommand CancelModifyDocumentItemCommand { get; set; }

		private bool CanExecuteCancelModifyDocumentItem()
		{
			return true;
		}

		/// <summary>
		/// Returns without parameters, so the caller receives no item and the copy is discarded.
		/// </summary>
		private async void ExecuteCancelModifyDocumentItem()
		{
			await NavigationService.NavigateBackAsync();
		}

		public void OnNavigatedFrom( INavigationParameters parameters )
		{
		}

		/// <summary>
		/// Divisions and Document are stored first because the validation raised at the end of this
		/// method reads them.
		/// </summary>
		public void OnNavigatedTo( INavigationParameters parameters )
		{
			if( parameters.ContainsKey( "Divisions" ) )
			{
				Divisions = (List<WarehouseDivision>)parameters[ "Divisions" ];
			}

			if( parameters.ContainsKey( "Document" ) )
			{
				document = (Document)parameters[ "Document" ];
			}
			
			
			if (parameters.ContainsKey("DocumentItem"))
			{
				var documentItemParams = (Models.Documents.SaleVoucher.DocumentItem)parameters["DocumentItem"];

				// The page edits a copy, and the passed instance becomes the baseline that
				// IsFormDirty compares against.
				DocumentItem                  = documentItemParams.CreateCopy();
				OriginalDocumentItem                  = documentItemParams;
				IsDocumentItemSet             = true;
				IsCompletOrSuite              = DocumentItem.ItemTemplateType == (int)StockItemType.Complet ||
				                                                      DocumentItem.ItemTemplateType == (int)StockItemType.CompletWithChildQuantity;
				// Runs after the copy is assigned because it reads DocumentItem.ItemTemplateId.
				SetIfQuantityIsEditable();
				RaisePropertyChanged( "IsItemQuantityFocused" );
				RaisePropertyChanged( "IsItemTextFocused" );
				RaisePropertyChanged( "IsTextEditable" );
				if (parameters.ContainsKey("StockItem"))
				{
					ItemTemplate = parameters["StockItem"] as StockItem;
				}

				if (parameters.ContainsKey("AvailableQuantity"))
				{
					var orgAvQuantity = ( decimal )parameters["AvailableQuantity"];
					OriginalAvailableQuantity = orgAvQuantity;
					// A fractional stock below one unit pre-fills the quantity with that amount:
					// 0.25 available sets quantity 0.25 instead of the existing value.
					if( OriginalAvailableQuantity > 0 && OriginalAvailableQuantity < 1 )
					{
						DocumentItem.Quantity = OriginalAvailableQuantity;
					}
				}

				if (parameters.ContainsKey("LongPressUsed"))
				{
					LongPressUsed = true;

					// Child quantities load only for complets opened by long press with a
					// Document; a missing ItemTemplate passes Guid.Empty to the helper.
					if( IsCompletOrSuite )
					{
						if( parameters.ContainsKey( "Document" ) )
						{
							var document             = (Document)parameters[ "Document" ];
							SellingPrice selectedSellingPrice = GetSelectedSellingPrice();
							ChildStockItemsWithAvailableQuantity = StockItemsQuantityHelper.GetChildStockItemsAvailableQuantities( ItemTemplate?.Id ?? Guid.Empty, document, selectedSellingPrice );
						}
					}
				}

				// Assigned before the raises below, because visibility and validity depend on it.
				IsDocumentItemInDocument = !parameters.ContainsKey("LongPressUsed");
				RaisePropertyChanged("AvailableQuantityText");
				RaisePropertyChanged("IsAvailableQuantityVisible");
				RaisePropertyChanged("IsItemQuantityValid");
			}

			IsDocumentItemInDocument = !parameters.ContainsKey("LongPressUsed");
			
		}

		/// <summary>
		/// Only these seven fields count as changes; edits to any other field, such as EetItemType,
		/// leave the form clean.
		/// </summary>
		public bool    IsFormDirty
		{
		    get
		    {
		        if (DocumentItem == null ||
		            OriginalDocumentItem == null)
		        {
		            return false;
		        }
		
		        if (DocumentItem.Text != OriginalDocumentItem.Text ||
		            DocumentItem.Quantity != OriginalDocumentItem.Quantity ||
		            DocumentItem.UnitOfMeasurement != OriginalDocumentItem.UnitOfMeasurement ||
		            DocumentItem.UnitPrice != OriginalDocumentItem.UnitPrice ||
		            DocumentItem.VatRate != OriginalDocumentItem.VatRate ||
		            DocumentItem.IsVatIncluded != OriginalDocumentItem.IsVatIncluded ||
		            DocumentItem.DiscountPercentage != OriginalDocumentItem.DiscountPercentage
		            )
		        {
		            return true;
		        }
		
		        return false;
		    }
	    }

	    public string ExistingChangesWarning => Strings.NonSavedChanges;

	    /// <summary>
	    /// Exit is never blocked by this check.
	    /// </summary>
	    public async Task<bool> IsExitAllowedCheck()
	    {
		    return true;
	    }

	    public async Task DoAfterIsExitAllowedChecked( bool isExitAllowedResult )
	    {
	    }

    	 /// <summary>
    	 /// Asks for confirmation on every back press regardless of IsFormDirty; declining keeps
    	 /// the page open.
    	 /// </summary>
    	 public async void OnBackButtonPressed()
        {
        	var isUserConfirmedTocCancel = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DiscardChanges,
                                                               ExistingChangesWarning, Strings.Ok,
                                                               Strings.Cancel);
        	if (!isUserConfirmedTocCancel)
        	{
				return;
        	}

        	await NavigationService.NavigateBackAsync();
        }

    	 public async Task OnMenuClicked()
         {
         }
    	
    	/// <summary>
    	/// On confirmation, the copy is replaced by a fresh instance built from the original's
    	/// JSON. That instance passes through the DocumentItem setter, which subscribes to it and
    	/// applies zero-VAT handling. Either way the method returns false.
    	/// </summary>
    	public async Task<bool> OnCloseAppRequested()
    	{
    		var isUserConfirmedTocCancel = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DiscardChanges,
    			ExistingChangesWarning, Strings.Ok,
    			Strings.Cancel);
    		if (isUserConfirmedTocCancel)
    		{
    			DocumentItem = JsonConvert.DeserializeObject<DocumentItem>(JsonConvert.SerializeObject(OriginalDocumentItem));
    		}
    		
    		return false;
    	}
	}
}
