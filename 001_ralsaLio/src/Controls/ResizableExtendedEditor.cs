/*
 * An editor whose HeightRequest follows a content height, kept between optional minimum and
 * maximum limits. ContentHeight is a plain property, not a bindable one, so it can't be a binding
 * target. Any change to it, MinHeightRequest or MaxHeightRequest recomputes HeightRequest through
 * SetHeightRequest. A limit left at its NaN default is ignored.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class ResizableExtendedEditor : ExtendedEditor
    {
        private double contentHeight = 0;

        public double ContentHeight
        {
            get => contentHeight;

            set
            {
                // Only a real change triggers a recomputation, so assigning the same height again
                // does nothing.
                if (contentHeight != value)
                {
                    contentHeight = value;
                    SetHeightRequest();
                }
            }
        }

        /// <summary>
        /// NaN as the default means no minimum until one is set; the maximum uses the same
        /// convention.
        /// </summary>
        public static readonly BindableProperty MinHeightRequestProperty = BindableProperty.Create(nameof(MinHeightRequest), typeof(double), typeof(ResizableExtendedEditor), double.NaN, propertyChanged: OnMinHeightRequestPropertyChanged);

        public double MinHeightRequest
        {
            get => (double)GetValue(MinHeightRequestProperty);
            set => SetValue(MinHeightRequestProperty, value);
        }

        private static void OnMinHeightRequestPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {   
            (bindable as ResizableExtendedEditor)?.SetHeightRequest();
        }

        public static readonly BindableProperty MaxHeightRequestProperty = BindableProperty.Create(nameof(MaxHeightRequest), typeof(double), typeof(ResizableExtendedEditor), double.NaN, propertyChanged: OnMaxHeightRequestPropertyChanged);

        public double MaxHeightRequest
        {
            get => (double)GetValue(MaxHeightRequestProperty);
            set => SetValue(MaxHeightRequestProperty, value);
        }

        private static void OnMaxHeightRequestPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as ResizableExtendedEditor)?.SetHeightRequest();
        }

        /// <summary>
        /// The minimum is checked first, so if both limits apply, the minimum wins. Example with
        /// min 40 and max 200: content 20 gives 40, content 300 gives 200, and content 100 gives
        /// -1. HeightRequest -1 is the Xamarin.Forms value for no explicit request, so the editor
        /// sizes to its content.
        /// </summary>
        private void SetHeightRequest()
        {
            if (!double.IsNaN(MinHeightRequest) && ContentHeight < MinHeightRequest)
                HeightRequest = MinHeightRequest;
            else  if (!double.IsNaN(MaxHeightRequest) && contentHeight > MaxHeightRequest)
                HeightRequest = MaxHeightRequest;
            else
                HeightRequest = -1;
        }
    }
}
