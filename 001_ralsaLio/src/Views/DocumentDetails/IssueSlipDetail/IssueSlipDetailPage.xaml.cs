/*
 * Builds the tabbed detail view for an issue slip. The constructor takes its view model from the
 * BindingContext that the XAML sets and adds header, items and synchronization child pages. It
 * then binds a private bindable property to the view model's VAT recapitulation flag. Each change
 * of that flag runs a callback that gives the VAT page its view model and then inserts the page at
 * position 2 or removes it. InitializeComponent must run before BindingContext is read.
 */
using System;
using System.Collections.Generic;
using ralsaLio.Resources;
using ralsaLio.ViewModels.DocumentDetails.IssueSlipDetail;
using ralsaLio.Views.DocumentDetails.IssueSlipDetail.Tabs;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails.IssueSlipDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class IssueSlipDetailPage : DocumentDetailPageBase
    {
        private static readonly BindableProperty IsVatPageVisibleProperty =
            BindableProperty.Create(nameof(IsVatPageVisible), typeof(bool), typeof(IssueSlipDetailPage), false,
                BindingMode.OneWay, null, OnIsVatPageVisiblePropertyChanged);

        private readonly IssueSlipDetailPageViewModel viewModel;

        private IssueSlipVatPage vatPage;

        public IssueSlipDetailPage()
        {
            InitializeComponent();

            // The binding is set only after this field is assigned, because the property-changed
            // callback reads viewModel.
            viewModel = BindingContext as IssueSlipDetailPageViewModel;
            this.SetBinding(IsVatPageVisibleProperty, nameof(viewModel.IsVatRecapitulationVisible), BindingMode.OneWay);

            Children.Add(new IssueSlipHeaderPage {BindingContext = viewModel.IssueSlipHeaderPageViewModel});
            Children.Add(new IssueSlipItemsPage {BindingContext = viewModel.IssueSlipItemsPageViewModel});
            Children.Add(new IssueSlipSynchronizationPage
                {BindingContext = viewModel.IssueSlipSynchronizationPageViewModel});
        }

        /// <summary>
        /// Created on first use and then reused, so the Contains and Remove checks always look for
        /// the same instance.
        /// </summary>
        private IssueSlipVatPage VatPage => vatPage ?? (vatPage = new IssueSlipVatPage());

        private bool IsVatPageVisible
        {
            get => (bool) GetValue(IsVatPageVisibleProperty);
            set => SetValue(IsVatPageVisibleProperty, value);
        }

        private static void OnIsVatPageVisiblePropertyChanged(BindableObject bindable, object oldvalue,
            object newvalue)
        {
            var documentDetailPage = (IssueSlipDetailPage) bindable;
            // The context is reassigned on every change, so the page shows the view model's
            // current VAT data.
            documentDetailPage.VatPage.BindingContext = documentDetailPage.viewModel.IssueSlipVatPageViewModel;

            OnPageVisiblePropertyChanged(documentDetailPage, newvalue, documentDetailPage.VatPage, 2);
        }

        private static void OnPageVisiblePropertyChanged(IssueSlipDetailPage detailPage, object newvalue, Page page,
            int index)
        {
            if ((bool) newvalue && !detailPage.Children.Contains(page))
            {
                // With header, items and synchronization present, index 2 puts the VAT page
                // between items and synchronization.
                detailPage.Children.Insert(index, page);
            }
            else if (detailPage.Children.Contains(page))
            {
                detailPage.Children.Remove(page);
            }
        }
    }
}
