using Xamarin.Forms;

namespace ralsaLio.Controls
{
    /// <summary>
    /// RelativeLayout that lays a white veil and a running indicator with the BusyMessage over its
    /// content while the view model's IsBusy is true.
    /// </summary>
    public class ActivityIndicatorLayout : RelativeLayout
    {
        private readonly StackLayout veil;
        private readonly StackLayout indicatorLayout;

        public ActivityIndicatorLayout()
        {
            veil = new StackLayout
            {
                BackgroundColor = Color.White,
                Opacity = 0.8
            };
            veil.SetBinding(IsVisibleProperty, "IsBusy");

            var activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                WidthRequest = 60,
                HeightRequest = 60,
                Style = (Style)Application.Current.Resources["ProgressIndicatorStyle"]
            };

            var busyMessageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            busyMessageLabel.SetBinding(Label.TextProperty, "BusyMessage");

            indicatorLayout = new StackLayout { Children = { activityIndicator, busyMessageLabel } };
            indicatorLayout.SetBinding(IsVisibleProperty, "IsBusy");

            Children.Add(veil,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));
            Children.Add(indicatorLayout,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                yConstraint: Constraint.RelativeToParent(parent => parent.Height * 0.5 - 50));
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);

            // Content added after construction would cover the veil, so the veil and the indicator
            // are moved back on top, once the child list has finished changing.
            if (child != veil && child != indicatorLayout)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RaiseChild(veil);
                    RaiseChild(indicatorLayout);
                });
            }
        }
    }
}
