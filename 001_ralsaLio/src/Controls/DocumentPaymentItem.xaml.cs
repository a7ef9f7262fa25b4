/*
 * Shows one payment row and, below it, an edit form that appears while the payment is edited or
 * shown as single. The row's binding context is the payment, and the row subscribes through
 * WeakRefEventAggregator to the payment's property changes so that these two flags re-run the
 * visibility check. The form is created when first needed. Its binding context comes from the
 * caller through SetFormBindingContext. The row's tap command is bound to a caller-named source
 * property, and each new value rebuilds the row's tap gesture.
 */
using Prism.Commands;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Events.WeakEvents;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentPaymentItem : StackLayout
    {
        private ralsaLio.Models.GridDocumentPayment documentPayment;
        /// <summary>
        /// Assigned in the constructor before DocumentPayment is set, because the setter passes it
        /// to AddHandler.
        /// </summary>
        private readonly Action<object, PropertyChangedEventArgs> documentPaymentPropertyChangedAction;

        private DocumentItemEditForm form;

        private object formBindingContext;

        private static readonly BindableProperty RowClickCommandProperty =
            BindableProperty.Create(nameof(RowClickCommand), typeof(DelegateCommand<ralsaLio.Models.GridDocumentPayment>), typeof(DocumentPaymentItem), null, BindingMode.OneWay, null, OnRowClickCommandPropertyChanged);

        public ralsaLio.Models.GridDocumentPayment DocumentPayment
        {
            get => documentPayment;
            // A null payment leaves BindingContext null and skips both the visibility check and
            // the subscription.
            private set
            {
                documentPayment = value;
                BindingContext = documentPayment;
                if (documentPayment != null)
                {
                    SetFormVisibility();
                    documentPayment.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(documentPayment, documentPaymentPropertyChangedAction);
                }
            }
        }

        /// <summary>
        /// Created on first access, but only added to Children when it is first shown.
        /// </summary>
        private DocumentItemEditForm Form => form ?? (form = new DocumentItemEditForm());

        private object FormBindingContext
        {
            get => formBindingContext;
            set
            {
                formBindingContext = value;
                // Applied to the form at once, even while it is hidden.
                Form.BindingContext = formBindingContext;
            }
        }

        private DelegateCommand<ralsaLio.Models.GridDocumentPayment> RowClickCommand
        {
            get => (DelegateCommand<ralsaLio.Models.GridDocumentPayment>)GetValue(RowClickCommandProperty);
            set => SetValue(RowClickCommandProperty, value);
        }

        public DocumentPaymentItem(ralsaLio.Models.GridDocumentPayment documentPayment)
        {
            InitializeComponent();
            documentPaymentPropertyChangedAction = OnDocumentPaymentPropertyChanged;
            DocumentPayment = documentPayment;
        }

        public void SetFormBindingContext(object bindingContext)
        {
            FormBindingContext = bindingContext;
        }

        public void UnsetFormBindingContext()
        {
            Form.BindingContext = null;
            FormBindingContext = null;
        }

        public void SetRowClickCommandProperty(object source, string sourcePropertyName)
        {
            SetProperty(RowClickCommandProperty, source, sourcePropertyName);
        }

        private static void OnRowClickCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            DocumentPaymentItem item = (DocumentPaymentItem)bindable;

            // Clearing first means rebinding never stacks a second tap recognizer; a null command
            // leaves the row untappable.
            item.RowGrid.GestureRecognizers.Clear();
            if (item.RowClickCommand != null)
            {
                // The payment is captured as the parameter now, so the tap passes the payment held
                // when the command was set.
                TapGestureRecognizer tapGesture = new TapGestureRecognizer() { Command = item.RowClickCommand, CommandParameter = item.DocumentPayment };
                item.RowGrid.GestureRecognizers.Add(tapGesture);
            }
        }

        private void SetProperty(BindableProperty targetProperty, object source, string sourcePropertyName)
        {
            Binding binding = new Binding()
            {
                Source = source,
                Path = sourcePropertyName
            };
            // No mode is given, so the property's OneWay default applies and each source change
            // re-runs OnRowClickCommandPropertyChanged.
            SetBinding(targetProperty, binding);
        }

        private void SetFormVisibility()
        {

            // Either flag is enough: IsEdited false with ShowAsSingle true still shows the form on
            // a grey row.
            if (DocumentPayment.IsEdited || DocumentPayment.ShowAsSingle)
            {
                // Reassigned only when the two differ, so the form never keeps another context
                // while shown.
                if (Form.BindingContext != FormBindingContext)
                {
                    Form.BindingContext = FormBindingContext;
                }
                RowGrid.BackgroundColor = Constants.UIConstants.Colors.BackGroundGreyColor;
                Form.IsVisible = true;
                // Once added, the form stays in Children; hiding only clears IsVisible.
                if (!Children.Contains(Form))
                {
                    Children.Add(Form);
                }
            }
            else
            {
                Form.IsVisible = false;
                RowGrid.BackgroundColor = Color.White;
            }
        }

        private void OnDocumentPaymentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names other than these two are ignored.
            if (e.PropertyName == "IsEdited")
            {
                SetFormVisibility();
            }
            if (e.PropertyName == "ShowAsSingle")
            {
                SetFormVisibility();
            }
        }
    }
}
