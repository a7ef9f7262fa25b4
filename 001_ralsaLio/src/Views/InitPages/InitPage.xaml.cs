/*
 * Code-behind for a Xamarin.Forms page that switches its first-step grid between a side-by-side
 * two-column layout and a stacked two-row layout. SetFirstPage does the arrangement, and it runs
 * both when the bound InitPageForm value becomes SyncTypeSelection and whenever PageLayout reports
 * a size change. It acts only while SyncTypeSelection is the active form. The form value arrives
 * through a one-way binding to the InitPageForm property of the page's BindingContext.
 * ClearInstance undoes the size subscription and strips the entries' behaviors.
 */
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.InitPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class InitPage : InitPageBase, IClearInstance
    {
        /// <summary>
        /// Defaults to SyncTypeSelection, so the layout code runs before any binding value arrives.
        /// </summary>
        private static readonly BindableProperty InitPageFormProperty = BindableProperty.Create(propertyName: nameof(InitPageForm), declaringType: typeof(InitPage), returnType: typeof(InitPageFormEnum), defaultValue: InitPageFormEnum.SyncTypeSelection, propertyChanged: OnInitPageFormPropertyChanged);
        /// <summary>
        /// Reads and writes go through the bindable property, so a value pushed by the binding also
        /// runs OnInitPageFormPropertyChanged.
        /// </summary>
        private InitPageFormEnum InitPageForm
        {
            get { return (InitPageFormEnum)GetValue(InitPageFormProperty); }
            set { SetValue(InitPageFormProperty, value); }
        }

        /// <summary>
        /// Only SyncTypeSelection triggers a layout pass; other values leave the current arrangement
        /// untouched.
        /// </summary>
        private static void OnInitPageFormPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // There is no default case, so any other enum value is ignored here.
            switch ((InitPageFormEnum)newvalue)
            {
                case InitPageFormEnum.SyncTypeSelection:
                    ((InitPage)bindable).SetFirstPage();
                    break;
            }
        }

        public InitPage()
        {
            InitializeComponent();
            // The layout choice depends on measured heights and widths, so it must be recomputed
            // after every resize.
            PageLayout.SizeChanged += OnPageLayoutSizeChanged;
            // This stays after InitializeComponent because the changed callback reaches the named
            // XAML elements through SetFirstPage.
            this.SetBinding(InitPageFormProperty, nameof(InitPageForm), BindingMode.OneWay);
        }

        private void OnPageLayoutSizeChanged(object sender, System.EventArgs e)
        {
            SetFirstPage();
        }

        /// <summary>
        /// Does nothing unless SyncTypeSelection is the active form.
        /// </summary>
        private void SetFirstPage()
        {
            if (InitPageForm == InitPageFormEnum.SyncTypeSelection)
            {
                // Each pass adds two definitions. Clearing first keeps repeated SizeChanged calls
                // from piling up extra rows or columns.
                FirstPageBody.RowDefinitions.Clear();
                FirstPageBody.ColumnDefinitions.Clear();

                // Worked example: with PageLayout 350 high, a header of 50 and a page 900 wide by
                // 400 high, 300 < 400 and 400 < 900, so the sections go side by side. With
                // PageLayout 700 high, the sections stack instead.
                if (PageLayout.Height - PageHeader.Height < 400 && Height < Width)
                {
                    FirstPageBody.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                    FirstPageBody.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

                    // DataImportGrid moves to row 0, column 1, next to the content in column 0.
                    DataImportGrid.SetValue(Grid.RowProperty, 0);
                    DataImportGrid.SetValue(Grid.ColumnProperty, 1);

                    // A span of 2 lets these elements fill both columns of their containing grid
                    // in this arrangement.
                    TestCompanyLabel.SetValue(Grid.ColumnProperty, 0);
                    TestCompanyLabel.SetValue(Grid.ColumnSpanProperty, 2);

                    DataImportLabel.SetValue(Grid.ColumnProperty, 0);
                    DataImportLabel.SetValue(Grid.ColumnSpanProperty, 2);

                    TestCompanyButton.SetValue(Grid.ColumnProperty, 0);
                    TestCompanyButton.HorizontalOptions = LayoutOptions.Start;

                    TestCompanyLayout.SetValue(Grid.ColumnProperty, 0);
                    TestCompanyLayout.SetValue(Grid.ColumnSpanProperty, 2);

                    DataImportLayout.SetValue(Grid.ColumnProperty, 0);
                    DataImportLayout.SetValue(Grid.ColumnSpanProperty, 2);
                    DataImportLayout.ColumnDefinitions.Last().Width = GridLength.Star;

                    SyncTypePicker.SetValue(Grid.ColumnProperty, 0);
                    SyncTypePicker.HorizontalOptions = LayoutOptions.Center;
                }
                else
                {
                    // The Auto rows size to their content, with the data-import section placed in
                    // row 1 below the first section.
                    FirstPageBody.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    FirstPageBody.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                    DataImportGrid.SetValue(Grid.RowProperty, 1);
                    DataImportGrid.SetValue(Grid.ColumnProperty, 0);

                    TestCompanyLabel.SetValue(Grid.ColumnProperty, 1);
                    TestCompanyLabel.SetValue(Grid.ColumnSpanProperty, 1);

                    DataImportLabel.SetValue(Grid.ColumnProperty, 1);
                    DataImportLabel.SetValue(Grid.ColumnSpanProperty, 1);

                    TestCompanyButton.SetValue(Grid.ColumnProperty, 1);

                    TestCompanyLayout.SetValue(Grid.ColumnProperty, 1);
                    TestCompanyLayout.SetValue(Grid.ColumnSpanProperty, 1);

                    DataImportLayout.SetValue(Grid.ColumnProperty, 1);
                    DataImportLayout.SetValue(Grid.ColumnSpanProperty, 1);

                    // At 375 or wider, the stacked layout keeps controls end-aligned. Below that,
                    // for example at 360, the last column stretches, the button is centered and
                    // the picker moves to column 0, aligned to the start.
                    if (FirstPageBody.Width >= 375)
                    {
                        DataImportLayout.ColumnDefinitions.Last().Width = GridLength.Auto;

                        TestCompanyButton.HorizontalOptions = LayoutOptions.End;

                        SyncTypePicker.HorizontalOptions = LayoutOptions.EndAndExpand;
                    }
                    else
                    {
                        DataImportLayout.ColumnDefinitions.Last().Width = GridLength.Star;

                        TestCompanyButton.HorizontalOptions = LayoutOptions.Center;

                        SyncTypePicker.SetValue(Grid.ColumnProperty, 0);
                        SyncTypePicker.HorizontalOptions = LayoutOptions.Start;
                    }
                }

                // Setting Text to empty and then back raises two change notifications, which makes
                // the label re-measure under the new arrangement. The final text is unchanged.
                var temp = ImportLabel.Text;
                ImportLabel.Text = string.Empty;
                ImportLabel.Text = temp;
            }
        }

        #region IClearInstance Support

        public List<IClearInstance> ChildClearInstances { get; set; }

        /// <summary>
        /// Because of "new", this method hides the base method. A call made through an InitPageBase
        /// reference runs the base version instead, and this cleanup is skipped.
        /// </summary>
        public new void ClearInstance()
        {
            // Removing the handler stops later resizes from calling SetFirstPage on a cleared
            // page.
            PageLayout.SizeChanged -= OnPageLayoutSizeChanged;
            PackageCustomerIdEntry.Behaviors.Clear();
            MserverCustomerIdEntry.Behaviors.Clear();
            IdentificationNumberEntry.Behaviors.Clear();
            KeyCandidateEntry.Behaviors.Clear();
            ControlCodeEntry.Behaviors.Clear();
        }

        #endregion
    }
}
