/*
 * Builds a numeric cash-register keypad inside one Grid and turns key presses into a sale line
 * made of unit price, quantity and discount percentage. On-screen taps and HardwareKeyboardInput
 * values all reach ExecuteUserKeyTap(string). That method runs a three-state machine over
 * currentlyEnteringItem, edits the matching UserInput string and rebuilds the Input display text.
 * Picking a VAT rate parses the three strings, range-checks them, then publishes Output or
 * ValidationOutput and resets. The bindable-property callbacks move grid rows, columns and
 * children in place, so each callback assumes the layout the others left behind.
 */
using ralsaLio.Constants;
using ralsaLio.Converters;
using ralsaLio.Controls.CashBoxButtons;
using ralsaLio.Effects;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.Utils.Extensions;
using Prism.Commands;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    /// <summary>
    /// Default layout at construction (vertical, text items off) has four star rows of keys, one
    /// 54-unit help row and four star columns. Digits fill columns 0–2, and column 3 holds the
    /// multiply and backspace keys, each spanning two rows.
    /// </summary>
    public class CashBoxKeyboard : ContentView
    {
        /// <summary>
        /// Changing TaxRates rebuilds the rate buttons in OnTaxRatesPropertyChanged. They are shown
        /// only for a VAT payer with text items enabled.
        /// </summary>
        public static readonly BindableProperty TaxRatesProperty = BindableProperty.Create(
            nameof(TaxRates), typeof(List<int>), typeof(CashBoxKeyboard), null, BindingMode.TwoWay,
            propertyChanged: OnTaxRatesPropertyChanged);
        /// <summary>
        /// Receives a new KeyboardOutput each time a rate is chosen and all three values pass their
        /// range checks. It is left unchanged when a check fails.
        /// </summary>
        public static readonly BindableProperty OutputProperty = BindableProperty.Create(
            nameof(Output), typeof(KeyboardOutput), typeof(CashBoxKeyboard), null, BindingMode.TwoWay);
        /// <summary>
        /// Display text that is rebuilt after every key. ExecuteUserKeyTap also reads its previous
        /// value to decide which markers stay on the next rebuild.
        /// </summary>
        public static readonly BindableProperty InputProperty = BindableProperty.Create(
            nameof(Input), typeof(string), typeof(CashBoxKeyboard), null, BindingMode.TwoWay);
        /// <summary>
        /// Attached as the short-press command of the save-to-history help button. The next three
        /// commands are wired the same way to the show-items, hide and cancel buttons.
        /// </summary>
        public static readonly BindableProperty HelpButton2CommandProperty = BindableProperty.Create(
            nameof(HelpButton2Command), typeof(DelegateCommand), typeof(CashBoxKeyboard), null, BindingMode.TwoWay,
            propertyChanged: OnHelpButton2CommnadPropertyChanged);
        public static readonly BindableProperty ShowDocumentItemsCommandProperty = BindableProperty.Create(
            nameof(ShowDocumentItemsCommand), typeof(DelegateCommand), typeof(CashBoxKeyboard), null, BindingMode.TwoWay,
            propertyChanged: OnShowDocumentItemsCommandPropertyChanged);
        public static readonly BindableProperty HideKeyboardCommandProperty = BindableProperty.Create(
            nameof(HideKeyboardCommand), typeof(DelegateCommand), typeof(CashBoxKeyboard), null, BindingMode.TwoWay,
            propertyChanged: OnHideKeyboardCommandPropertyChanged);
        public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create(
            nameof(CancelCommand), typeof(DelegateCommand), typeof(CashBoxKeyboard), null, BindingMode.TwoWay,
            propertyChanged: OnCancelCommandPropertyChanged);
        /// <summary>
        /// Assigned in the constructor before the default-rate button is created. That button and
        /// the Insert/Add hardware keys both reach its handlers.
        /// </summary>
        public static readonly BindableProperty SelectDefaultVatRateCommandProperty = BindableProperty.Create(
            nameof(SelectDefaultVatRateCommand), typeof(DelegateCommand), typeof(CashBoxKeyboard), null, BindingMode.TwoWay);
        /// <summary>
        /// Lets the binding side clear all entered values and return to price entry. It is assigned
        /// in the constructor.
        /// </summary>
        public static readonly BindableProperty ResetKeyboardCommandProperty = BindableProperty.Create(
            nameof(ResetKeyboardCommand), typeof(DelegateCommand), typeof(CashBoxKeyboard), null, BindingMode.TwoWay);
        /// <summary>
        /// Cleared at the start of every rate selection and set to the out-of-range message when a
        /// value fails its check.
        /// </summary>
        public static readonly BindableProperty ValidationOutputProperty = BindableProperty.Create(
            nameof(ValidationOutput), typeof(string), typeof(CashBoxKeyboard), null, BindingMode.TwoWay);
        public static readonly BindableProperty IsHideKeyboardButtonVisibleProperty = BindableProperty.Create(
            nameof(IsHideKeyboardButtonVisible), typeof(bool), typeof(CashBoxKeyboard), true, BindingMode.TwoWay,
            propertyChanged: OnIsHideKeyboardButtonVisiblePropertyChanged);
        /// <summary>
        /// Declared with a nullable enum type and a Vertical default, while the CLR property below
        /// casts to the non-nullable enum. The constructor builds the vertical layout to match that
        /// default.
        /// </summary>
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
            nameof(Orientation), typeof(KeyboardOrientation?), typeof(CashBoxKeyboard), KeyboardOrientation.Vertical, BindingMode.TwoWay,
            propertyChanged: OnOrientationPropertyChanged);
        public static readonly BindableProperty AreHelpButtonsVisibleProperty = BindableProperty.Create(
            nameof(AreHelpButtonsVisible), typeof(bool), typeof(CashBoxKeyboard), true, BindingMode.TwoWay,
            propertyChanged: OnAreHelpButtonsVisiblePropertyChanged);
        /// <summary>
        /// Starts false, so the constructor always builds the reduced keypad. Changing it later
        /// clears the input and rearranges the grid in OnAreTextItemsEnabledPropertyChanged.
        /// </summary>
        public static readonly BindableProperty AreTextItemsEnabledProperty = BindableProperty.Create(
            nameof(AreTextItemsEnabled), typeof(bool), typeof(CashBoxKeyboard), false, BindingMode.TwoWay,
            propertyChanged: OnAreTextItemsEnabledPropertyChanged);
        /// <summary>
        /// Long-press command for the rate buttons and the default-rate button. Its parameter is a
        /// Func&lt;DocumentItem&gt; bound to that button's rate.
        /// </summary>
        public static readonly BindableProperty EditNewTextDocumentItemCommandProperty = BindableProperty.Create(
            nameof(EditNewTextDocumentItemCommand), typeof(DelegateCommand<Func<DocumentItem>>), typeof(CashBoxKeyboard), null, BindingMode.TwoWay,
            propertyChanged: OnEditNewTextDocumentItemCommandPropertyChanged);
        /// <summary>
        /// Each new value is handled as a single key press by OnHardwareKeyboardInputChanged.
        /// </summary>
        public static readonly BindableProperty HardwareKeyboardInputProperty = BindableProperty.Create(
            nameof(HardwareKeyboardInput), typeof(AcceptedHardwareKeyboardCharactersEnum), typeof(CashBoxKeyboard), null, BindingMode.TwoWay,
            propertyChanged: OnHardwareKeyboardInputChanged);
        /// <summary>
        /// Set in the constructor to a closure that builds a DocumentItem from the current input at
        /// the default VAT rate.
        /// </summary>
        public static readonly BindableProperty DocumentItemBindingFuncProperty = BindableProperty.Create(
            nameof(DocumentItemBindingFunc), typeof(Func<DocumentItem>), typeof(CashBoxKeyboard), null, BindingMode.TwoWay);
        private Grid grid;
        private StackLayout hideKeyboardButton;
        private StackLayout cancelKeyboardButton;
        private StackLayout saveToHistoryButton;
        private StackLayout showDocumentItemsButton;
        /// <summary>
        /// ClassId markers let the callbacks find whole groups of grid children and remove them
        /// with RemoveWhere.
        /// </summary>
        private const string HelpButtonClass = "HelpButton";
        private const string VatButtonClass = "VatButton";
        /// <summary>
        /// Absolute height of the help-button row in vertical layout. It is also used when that row
        /// is added back.
        /// </summary>
        private const int HelpButtonsHeight = 54;
        /// <summary>
        /// Which field the next key edits. ExecuteResetKeyboard returns it to UnitPrice.
        /// </summary>
        private EnteringItem currentlyEnteringItem;
        /// <summary>
        /// Holds only the function keys placed in the grid at construction. While text items are
        /// off, the discount and default-rate keys are left out.
        /// </summary>
        private List<View> FunctionalButtons { get; set; }
        private List<Label> NumericButtons { get; set; }
        private List<StackLayout> HelpButtons { get; set; }
        private readonly Settings settings = CompanyCacheProvider.Settings;
        private readonly Color numberButtonColor = UIConstants.GrayButtonColor;
        private readonly Color vatRateButtonColor = Color.FromHex("424242");
        private readonly Color vatRateTextButtonColor = Color.FromHex("A3A3A3");
        private readonly Color functionalButtonColor = Color.FromHex("757575");
        /// <summary>
        /// Backing field for VatButtons. OnTaxRatesPropertyChanged sets it to null so the next
        /// access rebuilds the list from the new rates.
        /// </summary>
        private List<Label> vatButtons;
        /// <summary>
        /// Built on first access from the TaxRates present at that moment and cached afterwards.
        /// A later TaxRates assignment discards the list so it is built again.
        /// </summary>
        private List<Label> VatButtons => vatButtons ?? (vatButtons = CreateVatButtons());
        /// <summary>
        /// Kept as separate references because the text-item callback moves these four keys between
        /// the column-3 stack and a top row.
        /// </summary>
        private Label MultiplyButton { get; set; }
        private Label DiscountButton { get; set; }
        private StackLayout BackspaceButton { get; set; }
        private StackLayout DefaultVatRateButton { get; set; }
        /// <summary>
        /// ClassId that identifies the backspace key. Both
        /// CanExecuteFunctionalStackLayoutTapCommand and ExecuteUserKeyTap(StackLayout) test for
        /// it.
        /// </summary>
        private readonly string backspaceButtonName = "backspaceBtn";
        /// <summary>
        /// Key string that ExecuteUserKeyTap treats as backspace. The display rebuild also checks
        /// the pressed key for it.
        /// </summary>
        private readonly string backspaceSign = "<-";
        public List<int> TaxRates
        {
            get => (List<int>)GetValue(TaxRatesProperty);
            set => SetValue(TaxRatesProperty, value);
        }
        public KeyboardOutput Output
        {
            get => (KeyboardOutput)GetValue(OutputProperty);
            set => SetValue(OutputProperty, value);
        }
        public string Input
        {
            get => (string)GetValue(InputProperty);
            set => SetValue(InputProperty, value);
        }
        public DelegateCommand HelpButton2Command
        {
            get => (DelegateCommand)GetValue(HelpButton2CommandProperty);
            set => SetValue(HelpButton2CommandProperty, value);
        }
        public DelegateCommand ShowDocumentItemsCommand
        {
            get => (DelegateCommand)GetValue(ShowDocumentItemsCommandProperty);
            set => SetValue(ShowDocumentItemsCommandProperty, value);
        }
        public DelegateCommand HideKeyboardCommand
        {
            get => (DelegateCommand)GetValue(HideKeyboardCommandProperty);
            set => SetValue(HideKeyboardCommandProperty, value);
        }
        public DelegateCommand CancelCommand
        {
            get => (DelegateCommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }
        public DelegateCommand SelectDefaultVatRateCommand
        {
            get => (DelegateCommand)GetValue(SelectDefaultVatRateCommandProperty);
            set => SetValue(SelectDefaultVatRateCommandProperty, value);
        }
        public DelegateCommand ResetKeyboardCommand
        {
            get => (DelegateCommand)GetValue(ResetKeyboardCommandProperty);
            set => SetValue(ResetKeyboardCommandProperty, value);
        }
        public string ValidationOutput
        {
            get => (string)GetValue(ValidationOutputProperty);
            set => SetValue(ValidationOutputProperty, value);
        }
        public bool IsHideKeyboardButtonVisible
        {
            get => (bool)GetValue(IsHideKeyboardButtonVisibleProperty);
            set => SetValue(IsHideKeyboardButtonVisibleProperty, value);
        }
        public KeyboardOrientation Orientation
        {
            get => (KeyboardOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }
        public bool AreHelpButtonsVisible
        {
            get => (bool)GetValue(AreHelpButtonsVisibleProperty);
            set => SetValue(AreHelpButtonsVisibleProperty, value);
        }
        public bool AreTextItemsEnabled
        {
            get => (bool)GetValue(AreTextItemsEnabledProperty);
            set => SetValue(AreTextItemsEnabledProperty, value);
        }
        public DelegateCommand<Func<DocumentItem>> EditNewTextDocumentItemCommand
        {
            get => (DelegateCommand<Func<DocumentItem>>)GetValue(EditNewTextDocumentItemCommandProperty);
            set => SetValue(EditNewTextDocumentItemCommandProperty, value);
        }
        public AcceptedHardwareKeyboardCharactersEnum HardwareKeyboardInput
        {
            get => (AcceptedHardwareKeyboardCharactersEnum)GetValue(HardwareKeyboardInputProperty);
            set => SetValue(HardwareKeyboardInputProperty, value);
        }
        public Func<DocumentItem> DocumentItemBindingFunc
        {
            get => (Func<DocumentItem>)GetValue(DocumentItemBindingFuncProperty);
            set => SetValue(DocumentItemBindingFuncProperty, value);
        }
        /// <summary>
        /// Xamarin commands for the digit keys, the multiply and discount labels, and the backspace
        /// layout. Each one routes to an ExecuteUserKeyTap overload with its own CanExecute gate.
        /// </summary>
        public Command<Label> UserKeyTapCommand { get; set; }
        public Command<Label> FunctionalButtonCommand { get; set; }
        public Command<StackLayout> FunctionalStackLayoutButtonCommand { get; set; }
        /// <summary>
        /// Prism command that re-queries CanExecute whenever IsPriceNonzeroNumber raises a change.
        /// This is what unlocks the rate buttons once a nonzero price is typed.
        /// </summary>
        public DelegateCommand<Label> UserSelectVatRateCommand { get; set; }
        /// <summary>
        /// Hides the base IsVisible instead of overriding it. The reset therefore runs only when
        /// the value is assigned through a CashBoxKeyboard-typed reference.
        /// </summary>
        public bool IsVisible
        {
            get => base.IsVisible;
            set
            {
                base.IsVisible = value;
                if (value == false)
                {
                    ExecuteResetKeyboard();//clear userinput when hiding
                }

            }
        }
        /// <summary>
        /// True only for a non-null, non-empty rate list. Otherwise CreateVatButtons returns an
        /// empty list.
        /// </summary>
        private bool IsAnyTaxRate { get => TaxRates != null && TaxRates.Any(); }

        /// <summary>
        /// Gate for the multiply, discount, rate and default-rate keys. Raising the change lets the
        /// Prism commands that observe it refresh their CanExecute.
        /// </summary>
        private bool isPriceNonzeroNumber;
        public bool IsPriceNonzeroNumber
        {
            get => isPriceNonzeroNumber;
            set
            {
                if (isPriceNonzeroNumber != value)
                {
                    isPriceNonzeroNumber = value;
                    OnPropertyChanged(nameof(IsPriceNonzeroNumber));
                }
            }
        }
        private string userInputPrice;
        public string UserInputPrice
        {
            get => userInputPrice;
            set
            {
                // Parses with the current culture, and text that fails to parse counts as zero.
                // For example, "" or "-" give false, while "5" or "-5" give true.
                userInputPrice = value;
                decimal.TryParse(userInputPrice, out decimal output);
                IsPriceNonzeroNumber = output != decimal.Zero;
            }
        }
        /// <summary>
        /// Raw typed text that is reset to empty. In GetKeyboardOutput an empty quantity means 1
        /// and an empty discount means 0.
        /// </summary>
        private string UserInputQuantity { get; set; }
        private string UserInputDiscountPercentage { get; set; }
        public bool IsVatPayer { get; set; }
        /// <summary>
        /// Order matters here. IsVatPayer and the commands must exist before CreateContent, because
        /// the layout depends on the payer type and each button captures a command instance when it
        /// is created. The reset runs first so the three input strings are non-null before any key
        /// is handled.
        /// </summary>
        public CashBoxKeyboard()
        {
            IsVatPayer = CompanyCacheProvider.ActiveCompany.PayerType == PayerType.VatPayer;
            UserKeyTapCommand = new Command<Label>(ExecuteUserKeyTap, CanExecuteUserKeyTapCommand);
            FunctionalButtonCommand = new Command<Label>(ExecuteUserKeyTap, CanExecuteFunctionalTapCommand);
            FunctionalStackLayoutButtonCommand = new Command<StackLayout>(ExecuteUserKeyTap, CanExecuteFunctionalStackLayoutTapCommand);
            UserSelectVatRateCommand = new DelegateCommand<Label>(ExecuteUserSelectVatRate, CanExecuteUserSelectVatRateCommand)
                .ObservesProperty(() => IsPriceNonzeroNumber);
            SelectDefaultVatRateCommand = new DelegateCommand(ExecuteSelectDefaultVatRate, CanExecuteSelectDefaultVatRateCommand)
                .ObservesProperty(() => IsPriceNonzeroNumber);
            ResetKeyboardCommand = new DelegateCommand(ExecuteResetKeyboard);
            ExecuteResetKeyboard();
            CreateContent();
            DocumentItemBindingFunc = GetDocumentItemBindingFunc();
        }

        /// <summary>
        /// Sends one hardware key down the same path as an on-screen tap, applying the CanExecute
        /// check of the button it stands for. Back is tested first, then the mathematical set, then
        /// Insert/Add for the default rate, then digits. A key with no entry in the character
        /// dictionary does nothing.
        /// </summary>
        private static void OnHardwareKeyboardInputChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            AcceptedHardwareKeyboardCharactersEnum hardwareInput = (AcceptedHardwareKeyboardCharactersEnum)newvalue;
            CashBoxKeyboard cashbox = (CashBoxKeyboard)bindable;
            if (hardwareInput == AcceptedHardwareKeyboardCharactersEnum.Back)
            {
                // Passes the real backspace layout so its ClassId check allows backspace even when
                // the price is zero.
                if (cashbox.CanExecuteFunctionalStackLayoutTapCommand(cashbox.BackspaceButton))
                {
                    if (AcceptedHardwareKeyboardCharacterTypes.AcceptedHardwareKeyboardCharactersDictionary.TryGetValue(hardwareInput, out string mappedChar))
                    {
                        cashbox.ExecuteUserKeyTap(mappedChar);
                    }
                }
            }
            else if (hardwareInput.In(AcceptedHardwareKeyboardCharacterTypes.MathematicalCharacters))
            {
                // The null argument is fine because the check only reads IsPriceNonzeroNumber.
                // Operator keys therefore need a nonzero price.
                if (cashbox.CanExecuteFunctionalTapCommand(null))
                {
                    if (AcceptedHardwareKeyboardCharacterTypes.AcceptedHardwareKeyboardCharactersDictionary.TryGetValue(hardwareInput, out string mappedChar))
                    {
                        cashbox.ExecuteUserKeyTap(mappedChar);
                    }
                }
            }
            else if (hardwareInput.In(AcceptedHardwareKeyboardCharactersEnum.Insert, AcceptedHardwareKeyboardCharactersEnum.Add))
            {
                // Calls the default-rate handlers directly instead of executing the command.
                if (cashbox.CanExecuteSelectDefaultVatRateCommand())
                {
                    cashbox.ExecuteSelectDefaultVatRate();
                }
            }
            else if (hardwareInput.In(AcceptedHardwareKeyboardCharacterTypes.NumericCharacters))
            {
                // Digits are always accepted; CanExecuteUserKeyTapCommand returns true for any
                // argument.
                if (cashbox.CanExecuteUserKeyTapCommand(null))
                {
                    if (AcceptedHardwareKeyboardCharacterTypes.AcceptedHardwareKeyboardCharactersDictionary.TryGetValue(hardwareInput, out string mappedChar))
                    {
                        cashbox.ExecuteUserKeyTap(mappedChar);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the old rate buttons and drops the cache. New buttons are built and added only
        /// in the VAT-payer text-item layout; otherwise they are built lazily on the next access.
        /// </summary>
        private static void OnTaxRatesPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            cashBox.grid.Children.RemoveWhere(i => i.ClassId == VatButtonClass);
            cashBox.vatButtons = null;
            if (cashBox.IsVatPayer && cashBox.AreTextItemsEnabled)
            {
                cashBox.grid.Children.AddRange(cashBox.VatButtons);
            }
        }

        private static void OnHelpButton2CommnadPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            // A value that is not an ICommand is passed on as null.
            cashBox.saveToHistoryButton.AddShortPressEffect(newValue as System.Windows.Input.ICommand);
        }

        private static void OnShowDocumentItemsCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            cashBox.showDocumentItemsButton.AddShortPressEffect(newValue as System.Windows.Input.ICommand);
        }

        private static void OnHideKeyboardCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            cashBox.hideKeyboardButton.AddShortPressEffect(newvalue as System.Windows.Input.ICommand);
        }

        private static void OnCancelCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            cashBox.cancelKeyboardButton.AddShortPressEffect(newvalue as System.Windows.Input.ICommand);
        }

        /// <summary>
        /// When the hide button appears or disappears, moves the other three help buttons by one
        /// slot along the help row or column and stretches the last one over the gap. Example,
        /// vertical with the hide button hidden: cancel, items and save move from columns 1–3 to
        /// 0–2, and save spans columns 2–3.
        /// </summary>
        private static void OnIsHideKeyboardButtonVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            bool isHideKeyboardButtonVisible = (bool)newvalue;
            cashBox.hideKeyboardButton.IsVisible = isHideKeyboardButtonVisible;
            if (cashBox.Orientation == KeyboardOrientation.Horizontal)
            {
                foreach (StackLayout helpButton in cashBox.HelpButtons.Skip(1))
                {
                    helpButton.SetValue(Grid.RowProperty, (int)helpButton.GetValue(Grid.RowProperty) + (isHideKeyboardButtonVisible ? 1 : -1));
                }
                // In horizontal layout the save button also spans the extra row that the VAT
                // text-item layout adds.
                cashBox.HelpButtons.Last().SetValue(Grid.RowSpanProperty, 1 + (isHideKeyboardButtonVisible ? 0 : 1) + ((cashBox.IsVatPayer && cashBox.AreTextItemsEnabled) ? 1 : 0));
            }
            else
            {
                foreach (StackLayout helpButton in cashBox.HelpButtons.Skip(1))
                {
                    helpButton.SetValue(Grid.ColumnProperty, (int)helpButton.GetValue(Grid.ColumnProperty) + (isHideKeyboardButtonVisible ? 1 : -1));
                }
                cashBox.HelpButtons.Last().SetValue(Grid.ColumnSpanProperty, 1 + (isHideKeyboardButtonVisible ? 0 : 1));
            }
        }

        /// <summary>
        /// Moves the help buttons between the bottom row (vertical) and a fifth column
        /// (horizontal). The hide button always takes slot 0. The others start at slot 1, or at
        /// slot 0 when it is hidden, so they overlap it. Example, horizontal with the hide button
        /// visible: rows 0, 1, 2 and 3 in column 4.
        /// </summary>
        private static void OnOrientationPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            KeyboardOrientation newOrientation = (KeyboardOrientation)newvalue;
            // Starting slot for the buttons after the hide button. It grows by one per button.
            int delta = cashBox.IsHideKeyboardButtonVisible ? 1 : 0;
            if (newOrientation == KeyboardOrientation.Horizontal)
            {
                foreach (StackLayout helpButton in cashBox.HelpButtons)
                {
                    helpButton.SetValue(Grid.ColumnProperty, 4);
                }
                cashBox.HelpButtons[0].SetValue(Grid.RowProperty, 0);
                for (int i = 1; i < cashBox.HelpButtons.Count; i++)
                {
                    cashBox.HelpButtons[i].SetValue(Grid.RowProperty, delta);
                    delta += 1;
                }
                cashBox.HelpButtons.Last().SetValue(Grid.ColumnSpanProperty, 1);
                // The last help button spans one extra row when the hide button is hidden, and one
                // more for the VAT text-item row.
                cashBox.HelpButtons.Last().SetValue(Grid.RowSpanProperty, 1 + (cashBox.IsHideKeyboardButtonVisible ? 0 : 1) + ((cashBox.IsVatPayer && cashBox.AreTextItemsEnabled) ? 1 : 0));
                // Swaps the help row for a help column only while help buttons are shown. When
                // they are hidden, that track has already been removed by
                // OnAreHelpButtonsVisiblePropertyChanged.
                if (cashBox.AreHelpButtonsVisible)
                {
                    cashBox.grid.RowDefinitions.RemoveAt(cashBox.grid.RowDefinitions.Count - 1);
                    cashBox.grid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = GridLength.Star
                    });
                }
            }
            else
            {
                // Bottom-row index: 5 when the function-key row sits above the digits, otherwise
                // 4.
                int numbericRow = cashBox.IsVatPayer && cashBox.AreTextItemsEnabled ? 5 : 4;
                foreach (StackLayout helpButton in cashBox.HelpButtons)
                {
                    helpButton.SetValue(Grid.RowProperty, numbericRow);
                }
                cashBox.HelpButtons[0].SetValue(Grid.ColumnProperty, 0);
                for (int i = 1; i < cashBox.HelpButtons.Count; i++)
                {
                    cashBox.HelpButtons[i].SetValue(Grid.ColumnProperty, delta);
                    delta += 1;
                }
                cashBox.HelpButtons.Last().SetValue(Grid.RowSpanProperty, 1);
                cashBox.HelpButtons.Last().SetValue(Grid.ColumnSpanProperty, 1 + (cashBox.IsHideKeyboardButtonVisible ? 0 : 1));
                if (cashBox.AreHelpButtonsVisible)
                {
                    cashBox.grid.ColumnDefinitions.RemoveAt(cashBox.grid.ColumnDefinitions.Count - 1);
                    cashBox.grid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(HelpButtonsHeight, GridUnitType.Absolute)
                    });
                }
            }
        }

        /// <summary>
        /// Adds or removes the help track at the end of the grid, which is a star column when
        /// horizontal or a 54-unit row when vertical. It then adds or removes the help buttons
        /// themselves, found by their ClassId.
        /// </summary>
        private static void OnAreHelpButtonsVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            bool value = (bool)newvalue;
            if (cashBox.Orientation == KeyboardOrientation.Horizontal)
            {
                if (value)
                {
                    cashBox.grid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = GridLength.Star
                    });
                }
                else
                {
                    cashBox.grid.ColumnDefinitions.RemoveAt(cashBox.grid.ColumnDefinitions.Count - 1);
                }
            }
            else
            {
                if (value)
                {
                    cashBox.grid.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(HelpButtonsHeight, GridUnitType.Absolute)
                    });
                    foreach (StackLayout helpButton in cashBox.HelpButtons)
                    {
                        // Places every help button on the row that was just appended.
                        helpButton.SetValue(Grid.RowProperty, cashBox.grid.RowDefinitions.Count - 1);
                    }
                }
                else
                {
                    cashBox.grid.RowDefinitions.RemoveAt(cashBox.grid.RowDefinitions.Count - 1);
                }
            }
            if (!value)
            {
                cashBox.grid.Children.RemoveWhere(i => i.ClassId == HelpButtonClass);
            }
            else
            {
                cashBox.grid.Children.AddRange(cashBox.HelpButtons);
            }
        }

        /// <summary>
        /// Clears the input, then rearranges the keys. For a VAT payer, enabling text items moves
        /// the four function keys to row 0 in columns 0–3, shifts the digits down one row, adds the
        /// rate buttons and appends a row. For a non-payer the keys stay in column 3 at single
        /// height, and the discount and default-rate keys join them.
        /// </summary>
        private static void OnAreTextItemsEnabledPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            cashBox.ExecuteResetKeyboard();
            if (cashBox.AreTextItemsEnabled)
            {
                if (cashBox.IsVatPayer)
                {
                    // The former help row becomes a star row for digits, and a fresh row for the
                    // help buttons is appended below.
                    cashBox.grid.RowDefinitions.Last().Height = GridLength.Star;
                    cashBox.MultiplyButton.SetValue(Grid.RowProperty, 0);
                    cashBox.DiscountButton.SetValue(Grid.RowProperty, 0);
                    cashBox.BackspaceButton.SetValue(Grid.RowProperty, 0);
                    cashBox.DefaultVatRateButton.SetValue(Grid.RowProperty, 0);
                    cashBox.MultiplyButton.SetValue(Grid.ColumnProperty, 0);
                    cashBox.DiscountButton.SetValue(Grid.ColumnProperty, 1);
                    cashBox.BackspaceButton.SetValue(Grid.ColumnProperty, 2);
                    cashBox.DefaultVatRateButton.SetValue(Grid.ColumnProperty, 3);
                    foreach (Label numericButton in cashBox.NumericButtons)
                    {
                        numericButton.SetValue(Grid.RowProperty, (int)numericButton.GetValue(Grid.RowProperty) + 1);
                    }
                    // Skips adding the rate buttons when some are already among the grid children.
                    if (cashBox.grid.Children.All(i => i.ClassId != VatButtonClass))
                    {
                        cashBox.grid.Children.AddRange(cashBox.VatButtons);
                    }

                    if (cashBox.Orientation == KeyboardOrientation.Vertical)
                    {
                        cashBox.grid.RowDefinitions.Add(new RowDefinition
                        {
                            Height = cashBox.AreHelpButtonsVisible ?
                            new GridLength(HelpButtonsHeight, GridUnitType.Absolute) : GridLength.Star
                        });
                        foreach (StackLayout helpButton in cashBox.HelpButtons)
                        {
                            helpButton.SetValue(Grid.RowProperty, cashBox.grid.RowDefinitions.Count - 1);
                        }
                    }
                    else
                    {
                        // Horizontal layout keeps the help buttons in their own column, so the new
                        // row only lengthens the save button, which is last in that column.
                        cashBox.grid.RowDefinitions.Add(new RowDefinition
                        {
                            Height = GridLength.Star
                        });
                        cashBox.saveToHistoryButton.SetValue(Grid.RowSpanProperty, (int)cashBox.saveToHistoryButton.GetValue(Grid.RowSpanProperty) + 1);
                    }
                }
                else
                {
                    // Non-payer layout: column 3 reads *, %, backspace, + from the top, using the
                    // discount and default-rate rows set in CreateFunctionalButtons.
                    cashBox.MultiplyButton.SetValue(Grid.RowProperty, 0);
                    cashBox.BackspaceButton.SetValue(Grid.RowProperty, 2);
                }
                cashBox.MultiplyButton.SetValue(Grid.RowSpanProperty, 1);
                cashBox.BackspaceButton.SetValue(Grid.RowSpanProperty, 1);
                // These two keys are added here because CreateFunctionalButtons leaves them out
                // while text items are off.
                cashBox.grid.Children.Add(cashBox.DiscountButton);
                cashBox.grid.Children.Add(cashBox.DefaultVatRateButton);
            }
            else
            {
                // Returns to the reduced layout. Multiply and backspace span two rows in column 3,
                // the text-item keys and rate buttons leave the grid, and surplus rows are
                // removed.
                cashBox.MultiplyButton.SetValue(Grid.RowSpanProperty, 2);
                cashBox.BackspaceButton.SetValue(Grid.RowSpanProperty, 2);
                cashBox.MultiplyButton.SetValue(Grid.RowProperty, 2);
                cashBox.BackspaceButton.SetValue(Grid.RowProperty, 0);
                cashBox.MultiplyButton.SetValue(Grid.ColumnProperty, 3);
                cashBox.BackspaceButton.SetValue(Grid.ColumnProperty, 3);
                cashBox.grid.Children.Remove(cashBox.DiscountButton);
                cashBox.grid.Children.Remove(cashBox.DefaultVatRateButton);
                cashBox.grid.Children.RemoveWhere(i => i.ClassId == VatButtonClass);
                // Counts the rows the reduced layout needs: four digit rows, plus the help row
                // when it sits at the bottom. Example: vertical with help shown and six rows gives
                // a delta of 1.
                int numericButtonsRow = 4;
                numericButtonsRow += cashBox.AreHelpButtonsVisible && cashBox.Orientation == KeyboardOrientation.Vertical ? 1 : 0;
                int delta = Math.Max(cashBox.grid.RowDefinitions.Count - numericButtonsRow, 0);
                for (int i = 0; i < delta; i++)
                {
                    cashBox.grid.RowDefinitions.RemoveAt(i);
                }
                // Digits move up by the number of rows removed.
                foreach (Label numericButton in cashBox.NumericButtons)
                {
                    numericButton.SetValue(Grid.RowProperty, (int)numericButton.GetValue(Grid.RowProperty) - delta);
                }

                if (cashBox.Orientation == KeyboardOrientation.Vertical)
                {
                    foreach (StackLayout helpButton in cashBox.HelpButtons)
                    {
                        // Help buttons return to the last remaining row.
                        helpButton.SetValue(Grid.RowProperty, cashBox.grid.RowDefinitions.Count - 1);
                    }
                }
                else
                {
                    // In horizontal layout the save button gives back the rows it had been
                    // stretched over.
                    cashBox.saveToHistoryButton.SetValue(Grid.RowSpanProperty, (int)cashBox.saveToHistoryButton.GetValue(Grid.RowSpanProperty) - delta);
                }
            }
        }

        /// <summary>
        /// Replaces the long-press effect on every rate button and the default-rate button with one
        /// bound to the new command; a null command only removes it. Reading VatButtons builds the
        /// list if it is absent. Index i matches TaxRates because the list is built in that order.
        /// </summary>
        private static void OnEditNewTextDocumentItemCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            CashBoxKeyboard cashBox = (CashBoxKeyboard)bindable;
            if (cashBox.VatButtons != null)
            {
                for (int i = 0; i < cashBox.VatButtons.Count; i++)
                {
                    cashBox.VatButtons[i].Effects.RemoveWhere(j => j is LongPressEffect);
                    if (newvalue != null)
                    {
                        cashBox.VatButtons[i].Effects.Add(new LongPressEffect());
                        cashBox.VatButtons[i].SetValue(LongPressEffect.CommandProperty, newvalue);
                        cashBox.VatButtons[i].SetValue(LongPressEffect.CommandParameterProperty, GetDocumentItemFunc(cashBox.TaxRates[i], cashBox));
                    }
                }
            }
            if (cashBox.DefaultVatRateButton != null)
            {
                cashBox.DefaultVatRateButton.Effects.RemoveWhere(i => i is LongPressEffect);
                if (newvalue != null)
                {
                    cashBox.DefaultVatRateButton.Effects.Add(new LongPressEffect());
                    cashBox.DefaultVatRateButton.SetValue(LongPressEffect.CommandProperty, newvalue);
                    cashBox.DefaultVatRateButton.SetValue(LongPressEffect.CommandParameterProperty, GetDocumentItemFunc(cashBox.settings.DefaultVatRate, cashBox));
                }
            }
        }
        private void CreateContent()
        {
            // The whole keypad is this one grid, and it becomes the view's Content at the end.
            this.grid = new Grid
            {
                ColumnSpacing = 3,
                RowSpacing = 3,
                Style = UIConstants.Styles.LightGreyGridStyle
            };

            // AreTextItemsEnabled is still false at construction, so this always yields five rows:
            // four star rows and the absolute help row.
            int rowsCount = IsVatPayer && AreTextItemsEnabled ? 6 : 5;
            for (int i = 0; i < rowsCount - 1; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Star
                });
            }
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(HelpButtonsHeight, GridUnitType.Absolute)
            });
            // Four columns: three for digits and one for the function keys. A fifth column is
            // added only for horizontal help buttons.
            for (int i = 0; i < 4; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Star
                });
            }
            this.FunctionalButtons = this.CreateFunctionalButtons();
            this.grid.Children.AddRange(this.FunctionalButtons);
            this.NumericButtons = this.CreateNumericButtons();
            this.grid.Children.AddRange(this.NumericButtons);
            this.HelpButtons = this.CreateHelpButtons();
            this.grid.Children.AddRange(this.HelpButtons);
            this.Content = this.grid;
        }


        /// <summary>
        /// Creates all four function keys but returns only those that belong in the initial grid.
        /// At construction the discount and default-rate keys are left out and are added later by
        /// OnAreTextItemsEnabledPropertyChanged.
        /// </summary>
        private List<View> CreateFunctionalButtons()
        {
            List<View> functionalButtons = new List<View>();
            this.MultiplyButton = this.CreateMultiplyButton();
            this.DiscountButton = this.CreateDiscountButton();
            this.BackspaceButton = this.CreateBackspaceButton();
            this.DefaultVatRateButton = this.CreateDefaultVatRateButton();
            // Column-3 layout. With text items off, backspace sits at row 0 and multiply at row 2,
            // and each is made two rows high below.
            if (!this.AreTextItemsEnabled || !this.IsVatPayer)
            {
                this.MultiplyButton.SetValue(Grid.ColumnProperty, 3);
                this.DiscountButton.SetValue(Grid.ColumnProperty, 3);
                this.BackspaceButton.SetValue(Grid.ColumnProperty, 3);
                this.DefaultVatRateButton.SetValue(Grid.ColumnProperty, 3);
                this.MultiplyButton.SetValue(Grid.RowProperty, AreTextItemsEnabled ? 0 : 2);
                this.DiscountButton.SetValue(Grid.RowProperty, 1);
                this.BackspaceButton.SetValue(Grid.RowProperty, AreTextItemsEnabled ? 2 : 0);
                this.DefaultVatRateButton.SetValue(Grid.RowProperty, 3);
            }
            else
            {
                this.MultiplyButton.SetValue(Grid.ColumnProperty, 0);
                this.DiscountButton.SetValue(Grid.ColumnProperty, 1);
                this.BackspaceButton.SetValue(Grid.ColumnProperty, 2);
                DefaultVatRateButton.SetValue(Grid.ColumnProperty, 3);
                this.MultiplyButton.SetValue(Grid.RowProperty, 0);
                this.DiscountButton.SetValue(Grid.RowProperty, 0);
                this.BackspaceButton.SetValue(Grid.RowProperty, 0);
                this.DefaultVatRateButton.SetValue(Grid.RowProperty, 0);
            }
            functionalButtons.Add(this.MultiplyButton);
            functionalButtons.Add(this.BackspaceButton);
            if (AreTextItemsEnabled)
            {
                functionalButtons.Add(this.DiscountButton);
                functionalButtons.Add(this.DefaultVatRateButton);
            }
            else
            {
                this.MultiplyButton.SetValue(Grid.RowSpanProperty, 2);
                this.BackspaceButton.SetValue(Grid.RowSpanProperty, 2);
            }
            return functionalButtons;
        }

        private Label CreateMultiplyButton()
        {
            Label timesButton = new Label
            {
                Text = "*",
                TextColor = Color.White,
                BackgroundColor = this.functionalButtonColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = UIConstants.Sizes.IcoSize,
                FontAttributes = FontAttributes.Bold,
                AutomationId = "btnKeyboardMultiply",
            };
            timesButton.AddTapColorEffect(this.functionalButtonColor.ChangeLuminosity(0.2));
            // Passes itself as the command parameter, so ExecuteUserKeyTap(Label) reads "*" from
            // its Text.
            timesButton.AddShortPressEffect(this.FunctionalButtonCommand, timesButton);
            return timesButton;
        }

        private Label CreateDiscountButton()
        {
            Label discountButton = new Label
            {
                Text = "%",
                TextColor = Color.White,
                BackgroundColor = this.functionalButtonColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = UIConstants.Sizes.IcoSize,
                FontAttributes = FontAttributes.Bold,
                AutomationId = "btnKeyboardDiscount",
            };
            discountButton.AddTapColorEffect(this.functionalButtonColor.ChangeLuminosity(0.2));
            discountButton.AddShortPressEffect(this.FunctionalButtonCommand, discountButton);
            return discountButton;
        }

        /// <summary>
        /// Backspace is an image inside a StackLayout, so it is recognised by ClassId instead of by
        /// text.
        /// </summary>
        private StackLayout CreateBackspaceButton()
        {
            Image backspaceImage = new Image
            {
                Source = ImageSource.FromFile(ImageConstants.Backspace),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = UIConstants.Sizes.TextFontSize
            };
            StackLayout backspace = new StackLayout
            {
                BackgroundColor = this.functionalButtonColor,
                ClassId = this.backspaceButtonName,
                Orientation = StackOrientation.Horizontal,
                Children = { backspaceImage }
            };
            backspace.AddTapColorEffect(this.functionalButtonColor.ChangeLuminosity(0.2));
            backspace.AddShortPressEffect(this.FunctionalStackLayoutButtonCommand, backspace);
            return backspace;
        }

        /// <summary>
        /// A short press selects the default rate. The long press is attached here only if the edit
        /// command is already set; otherwise the edit-command callback adds it later.
        /// </summary>
        private StackLayout CreateDefaultVatRateButton()
        {
            Image defaultVatRateImage = new Image
            {
                Source = ImageSource.FromFile(ImageConstants.Plus),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = UIConstants.Sizes.IcoSize
            };
            StackLayout defaultVatRate = new StackLayout
            {
                BackgroundColor = this.vatRateButtonColor,
                Orientation = StackOrientation.Horizontal,
                Children = { defaultVatRateImage },
                AutomationId = "btnKeyboardNumbericPlus",
            };
            defaultVatRate.AddTapColorEffect(this.vatRateButtonColor.ChangeLuminosity(0.2));
            defaultVatRate.AddShortPressEffect(this.SelectDefaultVatRateCommand);
            if (this.EditNewTextDocumentItemCommand != null)
            {
                defaultVatRate.Effects.Add(new LongPressEffect());
                defaultVatRate.SetValue(LongPressEffect.CommandProperty, this.EditNewTextDocumentItemCommand);
                defaultVatRate.SetValue(LongPressEffect.CommandParameterProperty, GetDocumentItemFunc(this.settings.DefaultVatRate, this));
            }
            return defaultVatRate;
        }

        /// <summary>
        /// Builds twelve keys laid out row by row in three columns. For example, index 9 ('-')
        /// lands in column 0, row 3, plus one when the function-key row sits on top.
        /// </summary>
        private List<Label> CreateNumericButtons()
        {
            List<Label> numericButtons = new List<Label>();
            char[] numericChars = new char[] { '7', '8', '9', '4', '5', '6', '1', '2', '3', '-', '0', ',' };
            int firstRow = IsVatPayer && AreTextItemsEnabled ? 1 : 0;
            for (int i = 0; i < numericChars.Length; i++)
            {
                Label numericButton = new Label
                {
                    Text = numericChars[i].ToString(),
                    TextColor = UIConstants.Colors.KeyboardNumberBlackColor,
                    BackgroundColor = this.numberButtonColor,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = UIConstants.Sizes.TextFontSize,
                    FontAttributes = FontAttributes.Bold,
                    AutomationId = $"btnKeyboardNumeric{i.ToString()}"
                };
                numericButton.SetValue(Grid.ColumnProperty, i % 3);
                numericButton.SetValue(Grid.RowProperty, (i / 3) + firstRow);
                numericButton.AddTapColorEffect(this.numberButtonColor.ChangeLuminosity(0.2));
                numericButton.AddShortPressEffect(this.UserKeyTapCommand, numericButton);
                numericButtons.Add(numericButton);
            }
            return numericButtons;
        }

        /// <summary>
        /// Other code relies on this list order: index 0 is the hide button and the last entry is
        /// the save button, which the layout callbacks shift and stretch.
        /// </summary>
        private List<StackLayout> CreateHelpButtons()
        {
            List<StackLayout> helpButtons = new List<StackLayout>();
            this.hideKeyboardButton = new HomeCashBoxButton() { ClassId = HelpButtonClass };
            this.cancelKeyboardButton = new BasketCashBoxButton() { ClassId = HelpButtonClass };
            this.showDocumentItemsButton = new ShowItemsCashBoxButton() { ClassId = HelpButtonClass };
            this.saveToHistoryButton = new SaveCashBoxButton() { ClassId = HelpButtonClass };
            // All help buttons start on the bottom row, one per column.
            int gridHeight = IsVatPayer && AreTextItemsEnabled ? 5 : 4;
            this.hideKeyboardButton.SetValue(Grid.RowProperty, gridHeight);
            this.cancelKeyboardButton.SetValue(Grid.RowProperty, gridHeight);
            this.showDocumentItemsButton.SetValue(Grid.RowProperty, gridHeight);
            this.saveToHistoryButton.SetValue(Grid.RowProperty, gridHeight);
            this.hideKeyboardButton.SetValue(Grid.ColumnProperty, 0);
            this.cancelKeyboardButton.SetValue(Grid.ColumnProperty, 1);
            this.showDocumentItemsButton.SetValue(Grid.ColumnProperty, 2);
            this.saveToHistoryButton.SetValue(Grid.ColumnProperty, 3);
            helpButtons.Add(this.hideKeyboardButton);
            helpButtons.Add(this.cancelKeyboardButton);
            helpButtons.Add(this.showDocumentItemsButton);
            helpButtons.Add(this.saveToHistoryButton);
            return helpButtons;
        }

        /// <summary>
        /// One button per tax rate in column 3, placed from row Count upward. For example, three
        /// rates go to rows 3, 2 and 1. The default rate is drawn in white and the others in grey.
        /// </summary>
        private List<Label> CreateVatButtons()
        {
            List<Label> vatButtons = new List<Label>();
            if (!this.IsAnyTaxRate)
            {
                return vatButtons;
            }
            VatRateConverter converter = new VatRateConverter();
            int defaultVatRate = settings.DefaultVatRate;
            for (int i = 0, row = TaxRates.Count; i < TaxRates.Count; i++, row--)
            {
                Label vatButton = new Label
                {
                    ClassId = VatButtonClass,
                    Text = converter.Convert(TaxRates[i], null, null, null).ToString(),
                    TextColor = defaultVatRate == TaxRates[i] ? Color.White : this.vatRateTextButtonColor,
                    BackgroundColor = this.vatRateButtonColor,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = UIConstants.Sizes.TextFontSize,
                    FontAttributes = FontAttributes.Bold,
                    AutomationId = $"btnKeyboardVat{i.ToString()}"
                };
                vatButton.SetValue(Grid.RowProperty, row);
                vatButton.SetValue(Grid.ColumnProperty, 3);
                vatButton.AddTapColorEffect(this.vatRateButtonColor.ChangeLuminosity(0.2));
                vatButton.AddShortPressEffect(this.UserSelectVatRateCommand, vatButton);
                if (this.EditNewTextDocumentItemCommand != null)
                {
                    vatButton.Effects.Add(new LongPressEffect());
                    vatButton.SetValue(LongPressEffect.CommandProperty, this.EditNewTextDocumentItemCommand);
                    vatButton.SetValue(LongPressEffect.CommandParameterProperty, GetDocumentItemFunc(TaxRates[i], this));
                }
                vatButtons.Add(vatButton);
            }
            return vatButtons;
        }

        public bool CanExecuteUserKeyTapCommand(Label labelKey)
        {
            return true;
        }

        public void ExecuteUserKeyTap(Label labelKey)
        {
            // The key's meaning is its caption, so "*", "%", "," and "-" are matched by text.
            string tappedKey = labelKey.Text;
            this.ExecuteUserKeyTap(tappedKey);
        }

        /// <summary>
        /// Edits one of the three input strings based on the current state and the key, then
        /// rebuilds Input. In price state, * and % switch state. In quantity or discount state, the
        /// other operator switches only while its own field is still empty, and backspace on an
        /// empty field goes to the other field or back to price. Comma adds a leading 0 when it
        /// comes first and is accepted once. Minus toggles a leading sign.
        /// </summary>
        public void ExecuteUserKeyTap(string clickedKey)
        {
            // Holds the previous display text. The backspace branches remove a marker from this
            // copy so the checks after the switch stop restoring it.
            string customTextSufix = this.Input ?? string.Empty;
            switch (this.currentlyEnteringItem)
            {
                case EnteringItem.UnitPrice:
                    switch (clickedKey)
                    {
                        case "*":
                            this.currentlyEnteringItem = EnteringItem.Quantity;
                            break;
                        case "%":
                            this.currentlyEnteringItem = EnteringItem.DiscountPercentage;
                            break;
                        case ",":
                            // The UserInputPrice setter runs on each change, so
                            // IsPriceNonzeroNumber follows every edit.
                            if (!this.UserInputPrice.Contains(clickedKey))
                            {
                                if (this.UserInputPrice.Length == 0)
                                {
                                    this.UserInputPrice += "0";
                                }
                                this.UserInputPrice += clickedKey;
                            }
                            break;
                        case "<-":
                            if (this.UserInputPrice.Length > 0)
                            {
                                this.UserInputPrice = this.UserInputPrice.Remove(this.UserInputPrice.Length - 1);
                            }
                            break;
                        case "-":
                            if (this.UserInputPrice.Contains("-"))
                            {
                                this.UserInputPrice = this.UserInputPrice.Replace("-", "");
                            }
                            else
                            {
                                this.UserInputPrice = "-" + this.UserInputPrice;
                            }
                            break;
                        default:
                            this.UserInputPrice += clickedKey;
                            break;
                    }
                    break;
                case EnteringItem.Quantity:
                    switch (clickedKey)
                    {
                        // A second * while already in quantity state is ignored.
                        case "*":
                            break;
                        case "%":
                            if (this.UserInputDiscountPercentage.Length == 0)
                            {
                                this.currentlyEnteringItem = EnteringItem.DiscountPercentage;
                            }
                            break;
                        case ",":
                            // Quantity comma, minus and digits are ignored unless text items are
                            // enabled, so with text items off the quantity stays empty and later
                            // defaults to 1.
                            if (this.AreTextItemsEnabled && !this.UserInputQuantity.Contains(clickedKey))
                            {
                                if (this.UserInputQuantity.Length == 0)
                                {
                                    this.UserInputQuantity += "0";
                                }
                                this.UserInputQuantity += clickedKey;
                            }
                            break;
                        case "<-":
                            if (this.UserInputQuantity.Length > 0)
                            {
                                this.UserInputQuantity = this.UserInputQuantity.Remove(this.UserInputQuantity.Length - 1);
                            }
                            else
                            {
                                if (this.UserInputDiscountPercentage.Length == 0)
                                {
                                    this.currentlyEnteringItem = EnteringItem.UnitPrice;
                                }
                                else
                                {
                                    this.currentlyEnteringItem = EnteringItem.DiscountPercentage;
                                    // Once "*" is dropped from the old display, the checks below
                                    // no longer keep a bare " *" marker for the empty quantity.
                                    customTextSufix = customTextSufix.Replace("*", "");
                                }
                            }
                            break;
                        case "-":
                            if (this.AreTextItemsEnabled)
                            {
                                if (this.UserInputQuantity.Contains("-"))
                                {
                                    this.UserInputQuantity = this.UserInputQuantity.Replace("-", "");
                                }
                                else
                                {
                                    this.UserInputQuantity = "-" + this.UserInputQuantity;
                                }
                            }
                            break;
                        default:
                            if (this.AreTextItemsEnabled)
                            {
                                this.UserInputQuantity += clickedKey;
                            }
                            break;
                    }
                    break;
                case EnteringItem.DiscountPercentage:
                    switch (clickedKey)
                    {
                        case "%":
                            break;
                        case "*":
                            if (this.UserInputQuantity.Length == 0)
                            {
                                this.currentlyEnteringItem = EnteringItem.Quantity;
                            }
                            break;
                        case ",":
                            if (!this.UserInputDiscountPercentage.Contains(clickedKey))
                            {
                                if (this.UserInputDiscountPercentage.Length == 0)
                                {
                                    this.UserInputDiscountPercentage += "0";
                                }
                                this.UserInputDiscountPercentage += clickedKey;
                            }
                            break;
                        case "<-":
                            if (this.UserInputDiscountPercentage.Length > 0)
                            {
                                this.UserInputDiscountPercentage = this.UserInputDiscountPercentage.Remove(this.UserInputDiscountPercentage.Length - 1);
                            }
                            else
                            {
                                if (this.UserInputQuantity.Length == 0)
                                {
                                    this.currentlyEnteringItem = EnteringItem.UnitPrice;
                                }
                                else
                                {
                                    this.currentlyEnteringItem = EnteringItem.Quantity;
                                    // Once the discount marker is dropped from the old display,
                                    // the checks below no longer add it back.
                                    customTextSufix = customTextSufix.Replace(" sleva:", "");
                                }
                            }
                            break;
                        case "-":
                            if (this.UserInputDiscountPercentage.Contains("-"))
                            {
                                this.UserInputDiscountPercentage = this.UserInputDiscountPercentage.Replace("-", "");
                            }
                            else
                            {
                                this.UserInputDiscountPercentage = "-" + this.UserInputDiscountPercentage;
                            }
                            break;
                        default:
                            this.UserInputDiscountPercentage += clickedKey;
                            break;
                    }
                    break;
            }
            // Rebuilds the display from scratch: the price, or "0" when empty, then in quantity or
            // discount state the currency shortcut, the quantity part and the discount part.
            // Example with price 12, then *, 3 and %: after * the display is "12 *", after 3 it is
            // "12", the shortcut and " * 3", and after % a " sleva:" marker follows.
            string updatedCustomTextSufix = customTextSufix;
            customTextSufix = string.IsNullOrEmpty(this.UserInputPrice) ? "0" : this.UserInputPrice;
            if (this.currentlyEnteringItem != EnteringItem.UnitPrice)
            {
                string postfix = $" {Strings.CzechCrownShortcut}";
                // A bare " *" replaces the currency postfix when the quantity is empty and either
                // * was just pressed, or the old display holds * along with the discount marker or
                // the key is backspace. It is always used when text items are off.
                if (this.UserInputQuantity.Length == 0 && ((clickedKey.Contains("*")
                    || updatedCustomTextSufix.Contains("*") && (updatedCustomTextSufix.Contains("sleva") || clickedKey.Contains(this.backspaceSign))))
                    || !this.AreTextItemsEnabled)
                {
                    postfix = " *";
                }
                else if (this.UserInputQuantity.Length > 0)
                {
                    postfix += " * " + this.UserInputQuantity;
                }
                if (this.UserInputDiscountPercentage.Length == 0)
                {
                    // The empty discount marker is shown only right after %, or when the old
                    // display held it together with * or the key is backspace.
                    if (clickedKey.Contains("%")
                        || updatedCustomTextSufix.Contains(" sleva:") && (updatedCustomTextSufix.Contains("*") || clickedKey.Contains(this.backspaceSign)))
                    {
                        postfix += " sleva:";
                    }
                }
                else
                {
                    postfix += " sleva:";
                    postfix += this.UserInputDiscountPercentage;
                }

                customTextSufix += postfix;
            }
            this.Input = customTextSufix;
        }

        public bool CanExecuteFunctionalTapCommand(Label labelKey)
        {
            // The label argument is not read; hardware keys pass null.
            return IsPriceNonzeroNumber;
        }

        public bool CanExecuteFunctionalStackLayoutTapCommand(StackLayout stackLayout)
        {
            // Backspace stays available at zero price so the user can erase. Other stack-layout
            // keys need a nonzero price, and a null layout yields false when the price is zero.
            return IsPriceNonzeroNumber ? true : stackLayout?.ClassId == this.backspaceButtonName;
        }

        public void ExecuteUserKeyTap(StackLayout stackLayout)
        {
            string tappedKey;
            // Only backspace produces a key; any other layout returns without changing anything.
            if (stackLayout.ClassId == this.backspaceButtonName)
            {
                tappedKey = this.backspaceSign;
            }
            else
            {
                return;
            }
            this.ExecuteUserKeyTap(tappedKey);
        }

        public bool CanExecuteUserSelectVatRateCommand(Label labelVatRate)
        {
            return IsPriceNonzeroNumber;
        }

        public void ExecuteUserSelectVatRate(Label labelVatRate)
        {
            VatRateConverter converter = new VatRateConverter();
            // The caption is converted back to the integer rate handed on to SetKeyboardOutput.
            int vatSort = (int)converter.ConvertBack(labelVatRate.Text, null, null, null);
            this.SetKeyboardOutput(vatSort);
        }

        public bool CanExecuteSelectDefaultVatRateCommand()
        {
            // Needs both the TextItemsSecured setting and a nonzero price. The setting is read
            // through CompanyCacheProvider on each call, not from the settings field.
            return CompanyCacheProvider.Settings.TextItemsSecured && IsPriceNonzeroNumber;
        }

        public void ExecuteSelectDefaultVatRate()
        {
            int vatSort = this.settings.DefaultVatRate;
            this.SetKeyboardOutput(vatSort);
        }

        /// <summary>
        /// Converts typed text to invariant-culture form: leading zeros removed, comma changed to
        /// dot, and a leading dot given back its zero. Examples: "007,5" becomes "7.5", "0,5"
        /// becomes "0.5", and "0" becomes "", which fails to parse later.
        /// </summary>
        private static string PrepareStringToDecimalConversion(string strToConvert)
        {
            strToConvert = strToConvert.TrimStart('0');
            strToConvert = strToConvert.Replace(',', '.');
            if (strToConvert.StartsWith("."))
            {
                strToConvert = "0" + strToConvert;
            }
            return strToConvert;
        }

        /// <summary>
        /// Returns to price entry and empties every field and the display. Rate selection, hiding
        /// and the text-item switch all call it.
        /// </summary>
        public void ExecuteResetKeyboard()
        {
            this.currentlyEnteringItem = EnteringItem.UnitPrice;
            this.UserInputPrice = string.Empty;
            this.UserInputQuantity = string.Empty;
            this.UserInputDiscountPercentage = string.Empty;
            this.Input = string.Empty;
        }

        /// <summary>
        /// Empty fields default to price 0, quantity 1 and discount 0, and a failed parse falls
        /// back to the same values. So a quantity typed as 0 trims to an empty string and comes out
        /// as 1, and "-05" keeps its zero and parses as -5.
        /// </summary>
        private static KeyboardOutput GetKeyboardOutput(int vatSort, CashBoxKeyboard kb)
        {
            string price = kb.UserInputPrice;
            string quantity = kb.UserInputQuantity;
            string discountPercentage = kb.UserInputDiscountPercentage;
            price = price.Length == 0 ? "0" : PrepareStringToDecimalConversion(price);
            quantity = quantity.Length == 0 ? "1" : PrepareStringToDecimalConversion(quantity);
            discountPercentage = discountPercentage.Length == 0 ? "0" : PrepareStringToDecimalConversion(discountPercentage);
            if (!decimal.TryParse(price, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal priceDecimal))
            {
                priceDecimal = 0;
            }
            if (!decimal.TryParse(quantity, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal quantityDecimal))
            {
                quantityDecimal = 1;
            }
            if (!decimal.TryParse(discountPercentage, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal discountPercentageDecimal))
            {
                discountPercentageDecimal = 0;
            }
            return new KeyboardOutput
            {
                Price = priceDecimal,
                Quantity = quantityDecimal,
                VatRate = vatSort,
                DiscountPercentage = discountPercentageDecimal
            };
        }

        /// <summary>
        /// Publishes either Output or ValidationOutput for a given call, never both. It always
        /// resets afterwards, so an out-of-range entry is discarded rather than kept for
        /// correction.
        /// </summary>
        public void SetKeyboardOutput(int vatSort)
        {
            this.ValidationOutput = null;
            KeyboardOutput output = GetKeyboardOutput(vatSort, this);
            if (!output.Price.TestRangeMoney()
                || !output.Quantity.TestRangeQuantity()
                || !output.DiscountPercentage.TestRangeDiscountPercentage())
            {
                this.ValidationOutput = Strings.Calculations_OutOfRange + " " + Strings.DocumentItemWasNotAdded;
            }
            else
            {
                this.Output = output;
            }
            this.ExecuteResetKeyboard();
        }

        private Func<DocumentItem> GetDocumentItemBindingFunc()
        {
            return GetDocumentItemFunc(settings.DefaultVatRate, this);
        }

        /// <summary>
        /// The closure captures the keyboard, not its values, so each call reads whatever input is
        /// current at that moment. Only vatRate is fixed per closure.
        /// </summary>
        private static Func<DocumentItem> GetDocumentItemFunc(int vatRate, CashBoxKeyboard kb)
        {
            return () =>
            {
                KeyboardOutput output = GetKeyboardOutput(vatRate, kb);
                return new DocumentItem
                {
                    ItemTemplateType = 2,
                    IsVatIncluded = CompanyCacheProvider.ActiveCompany.IsVatIncluded,
                    VatRate = output.VatRate,
                    UnitPrice = output.Price,
                    Quantity = output.Quantity,
                    DiscountPercentage = output.DiscountPercentage
                };
            };
        }
    }
}
