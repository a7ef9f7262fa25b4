/*
 * Scales a header layout's height and the font sizes of its three headlines to a bindable
 * ParentHeight. Each change to ParentHeight runs the static callback, which calls
 * ApplyParentHeight. That method caps the height, derives a ratio from it, scales each headline's
 * maximum size by that ratio and re-attaches a font-size effect to each label.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InitPageHeader : RelativeLayout
	{
		static readonly double MaxHeadLine1FontSize = 24;
		static readonly double MaxHeadLine2FontSize = 45;
		static readonly double MaxHeadLine3FontSize = 19.5;

        private const int MaxHeaderHeight = 150;

        private double HeaderFinalHeight 
        { 
            get
            {
                // Example: ParentHeight 400 gives 100, while ParentHeight 800 gives 200, which is
                // capped to 150.
                return Math.Min(ParentHeight / 4, MaxHeaderHeight);
            }
        }

		public static readonly BindableProperty ParentHeightProperty =
			BindableProperty.Create("ParentHeight", typeof(double), typeof(InitPageHeader), (double)0,
									BindingMode.OneWay, null, OnParentHeightPropertyChanged);

		public double ParentHeight
		{
			get { return (double)GetValue(ParentHeightProperty); }
			set { SetValue(ParentHeightProperty, value); }
		}

		static void OnParentHeightPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var control = (InitPageHeader)bindable;
			control.ApplyParentHeight();
		}

		public InitPageHeader()
		{
			InitializeComponent();
		}

		void ApplyParentHeight()
		{
			// The factor never exceeds 1, so fonts stay at or below their maximums; for example, a
			// height of 100 gives 100/150 ≈ 0.667, making HeadLine2 30.
			var factor = HeaderFinalHeight / MaxHeaderHeight;

			HeightRequest = HeaderFinalHeight;
			HeadLine1.FontSize = factor * MaxHeadLine1FontSize;
			HeadLine2.FontSize = factor * MaxHeadLine2FontSize;
			HeadLine3.FontSize = factor * MaxHeadLine3FontSize;

            // Clearing first keeps each label from collecting another copy of the effect on every
            // height change.
            HeadLine1.Effects.Clear();
            HeadLine2.Effects.Clear();
            HeadLine3.Effects.Clear();
            HeadLine1.Effects.Add(Effect.Resolve(ralsaLio.Effects.NotScaledFontSizeEffect.EffectId));
            HeadLine2.Effects.Add(Effect.Resolve(ralsaLio.Effects.NotScaledFontSizeEffect.EffectId));
            HeadLine3.Effects.Add(Effect.Resolve(ralsaLio.Effects.NotScaledFontSizeEffect.EffectId));
        }
	}
}
