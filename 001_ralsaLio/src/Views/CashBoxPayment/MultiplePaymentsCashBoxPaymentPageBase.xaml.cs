/*
 * Keeps the PaymentList layout in step with a bound collection of GridDocumentPayment, with one
 * DocumentPaymentItem view for each payment. The constructor binds DocumentPaymentsProperty to the
 * view model's DocumentPayments. When that collection is replaced, the property-changed callback
 * detaches from the old collection, rebuilds every item view, and subscribes to the new one.
 * CollectionChanged events then add, remove, replace or clear item views one at a time, and each
 * view shares the page's BindingContext.
 */
using ralsaLio.Controls;
using ralsaLio.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.CashBoxPayment {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class MultiplePaymentsCashBoxPaymentPageBase : CashBoxPaymentPageBase {
        private static readonly BindableProperty DocumentPaymentsProperty =
            BindableProperty.Create(nameof(DocumentPayments), typeof(ObservableCollection<GridDocumentPayment>), typeof(CashBoxPaymentPageBase),
                null, BindingMode.OneWay, null, OnDocumentPaymentsPropertyChanged, null, null, null);

        private ObservableCollection<GridDocumentPayment> DocumentPayments {
            get => (ObservableCollection<GridDocumentPayment>)this.GetValue(DocumentPaymentsProperty);
            set => this.SetValue(DocumentPaymentsProperty, value);
        }

        protected MultiplePaymentsCashBoxPaymentPageBase()
            : base() {
            this.InitializeComponent();
            // The binding path is resolved against the page's BindingContext, so a new view model
            // or a new collection instance triggers OnDocumentPaymentsPropertyChanged.
            this.SetBinding(DocumentPaymentsProperty, nameof(DocumentPayments), BindingMode.OneWay, null);
        }

        /// <summary>
        /// Gives the item the page's current BindingContext and points its row click at that
        /// object's SelectPaymentCommand.
        /// </summary>
        private DocumentPaymentItem CreateDocumentPaymentItem(GridDocumentPayment payment) {
            var documentPaymentItem =
                new DocumentPaymentItem(payment);
            documentPaymentItem.SetFormBindingContext(this.BindingContext);
            documentPaymentItem.SetRowClickCommandProperty(this.BindingContext, "SelectPaymentCommand");
            return documentPaymentItem;
        }

        /// <summary>
        /// A null payment matches every DocumentPaymentItem, and other child views are left alone.
        /// Matches are collected first and removed in a second loop, because removing from Children
        /// while enumerating it would invalidate the enumeration.
        /// </summary>
        private void DeleteDocumentPaymentItem(GridDocumentPayment payment) {
            var paymentItemsToDelete = new List<DocumentPaymentItem>();
            foreach (var view in this.PaymentList.Children) {
                var documentPaymentItem = view as DocumentPaymentItem;
                if (documentPaymentItem != null) {
                    if (payment == null || documentPaymentItem.DocumentPayment == payment) {
                        documentPaymentItem.UnsetFormBindingContext();
                        paymentItemsToDelete.Add(documentPaymentItem);
                    }
                }
            }
            foreach (var documentPaymentItem in paymentItemsToDelete) {
                this.PaymentList.Children.Remove(documentPaymentItem);
            }
        }

        private void DeleteAllDocumentPaymentItems() {
            DeleteDocumentPaymentItem(null);
        }

        private static void OnDocumentPaymentsPropertyChanged(BindableObject bindable, object oldvalue, object newvalue) {
            var page = (MultiplePaymentsCashBoxPaymentPageBase)bindable;
            var oldvalueObservableCollection = oldvalue as ObservableCollection<GridDocumentPayment>;
            if (oldvalueObservableCollection != null) {
                // Detaching first means edits to the discarded collection no longer insert or
                // delete views here.
                oldvalueObservableCollection.CollectionChanged -= page.OnDocumentPaymentsCollectionChanged;
            }
            // Rebuilds from scratch so the children line up one to one with the new collection's
            // order.
            page.PaymentList.Children.Clear();
            if (page.DocumentPayments != null) {
                foreach (var documentPayment in page.DocumentPayments) {
                    page.PaymentList.Children.Add(page.CreateDocumentPaymentItem(documentPayment));
                }
                page.DocumentPayments.CollectionChanged += page.OnDocumentPaymentsCollectionChanged;
            }
        }

        private void OnDocumentPaymentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Add) {
                if (e.NewItems != null) {
                    foreach (GridDocumentPayment item in e.NewItems) {
                        // The position is read from the already-updated collection, so the view
                        // lands where its payment sits. For example, an item added at index 2 of
                        // five is inserted as child 2. An index of -1 skips the item.
                        int index = this.DocumentPayments.IndexOf(item);
                        if (index >= 0) {
                            this.PaymentList.Children.Insert(index, this.CreateDocumentPaymentItem(item));
                        }
                    }
                }
            } else if (e.Action == NotifyCollectionChangedAction.Remove) {
                if (e.OldItems != null) {
                    foreach (GridDocumentPayment item in e.OldItems) {
                        // Views are removed by matching their payment instead of by index.
                        this.DeleteDocumentPaymentItem(item);
                    }
                }
            } else if (e.Action == NotifyCollectionChangedAction.Replace) {
                if (e.NewItems != null) {
                    foreach (GridDocumentPayment item in e.NewItems) {
                        int index = this.DocumentPayments.IndexOf(item);
                        if (index >= 0) {
                            // Overwrites the child at the payment's position with a fresh view
                            // bound to the new payment.
                            this.PaymentList.Children[index] = this.CreateDocumentPaymentItem(item);
                        }
                    }
                }
            } else if (e.Action == NotifyCollectionChangedAction.Reset) {
                // A Reset, such as the one raised by Clear(), removes every item view.
                this.DeleteAllDocumentPaymentItems();
            }
        }
    }
}
