/*
 * Shared colors, sizes, styles and layout numbers for the UI. The top-level colors are fixed hex
 * values, while the nested Sizes, Colors and Styles classes read theirs from
 * Application.Current.Resources when the nested class is initialized, no later than the first read
 * of one of its fields, so the application's resources must be loaded by then. A missing key or a
 * value of another type throws, and the exception surfaces as a TypeInitializationException that
 * leaves that nested class unusable.
 */
namespace ralsaLio.Constants
{
    using Prism;
    using Xamarin;
    using Xamarin.Forms;

    public class UIConstants
    {
        /// <summary>
        /// Unlike the fields around it, this field is not readonly, so any code can replace the
        /// color at run time, and later readers see the new value.
        /// </summary>
        public static Color BaseOrangeColor = Color.FromHex("FF8A65");
        public static readonly Color BlueColor = Color.FromHex("1A237E");
        public static readonly Color LinkBlue = Color.FromHex("03A9F4");
        public static readonly Color GrayButtonColor = Color.FromHex("F5F5F5");
        public static readonly Color DisabledTextColor = Color.FromHex("838383");
        public static readonly Color DisabledBackgroundColor = Color.FromHex("CCCCCC");

        public static readonly Color PickerBorderColor = Color.FromHex("969696");

        public static class Sizes
        {
            /// <summary>
            /// The casts unbox, so each resource must hold a double; an int resource would throw
            /// InvalidCastException.
            /// </summary>
            public static readonly double TextFontSize = (double)Application.Current.Resources["TextFontSize"];
            public static readonly double IcoSize = (double)Application.Current.Resources["IcoSize"];
        }

        public static class Colors
        {
            public static readonly Color BaseTextBlackColor = (Color)Application.Current.Resources["BaseBlackColor"];
            public static readonly Color KeyboardNumberBlackColor = (Color)Application.Current.Resources["KeyboardNumberBlackColor"];
            public static readonly Color HomeTileGreyColor = (Color)Application.Current.Resources["HomeTileGreyColor"];
            public static readonly Color BackGroundGreyColor = (Color)Application.Current.Resources["BackGroundGreyColor"];
            public static readonly Color LightGreyTextColor = (Color)Application.Current.Resources["LightGreyTextColor"];
            public static readonly Color DarkGreyGridColor = (Color)Application.Current.Resources["DarkGreyGridColor"];
        }

        public static class Styles
        {
            public static readonly Style ContentPageStyle = (Style)Application.Current.Resources["ContentPageStyle"];
            public static readonly Style LightGreyGridStyle = (Style)Application.Current.Resources["LightGreyGridStyle"];
            public static readonly Style SettingsValueLabelStyle = (Style)Application.Current.Resources["SettingsValueLabelStyle"];
            public static readonly Style DisabledSettingsValueLabelStyle = (Style)Application.Current.Resources["DisabledSettingsValueLabelStyle"];
        }

        /// <summary>
        /// Tile item defauls margin which is used on iOS as well as Android
        /// </summary>
        public const double TileItemMargin = 1;
        /// <summary>
        /// Thickness converts from a double, giving the same margin on all four sides: 1 × 5 = 5.
        /// </summary>
        public static readonly Thickness TileItemCollectionViewMargin = TileItemMargin * 5;

        public const double CashBoxWidthBreakpoint = 700;
    }
}
