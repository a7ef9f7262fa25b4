using Android.Views;

namespace ralsaLio.Droid.Utils
{
    /// <summary>
    /// Rozšiřující metoda pro převod <see cref="Xamarin.Forms.TextAlignment"/> na <see cref="Android.Views.GravityFlags"/>.
    /// </summary>
    public static class AlignmentExtensions
    {
        /// <summary>
        /// Převede <see cref="Xamarin.Forms.TextAlignment"/> na <see cref="Android.Views.GravityFlags"/>.
        /// </summary>
        /// <param name="alignment">Hodnota v <see cref="Xamarin.Forms.TextAlignment"/>.</param>
        /// <returns>Hodonota v <see cref="Android.Views.GravityFlags"/>.</returns>
        public static GravityFlags ToAndroidGravityFlags(this Xamarin.Forms.TextAlignment alignment)
        {
            // Start and any unknown value map to Left, so right-to-left layouts are not mirrored.
            switch (alignment)
            {
                case Xamarin.Forms.TextAlignment.Center:
                {
                    return GravityFlags.Center;
                }

                case Xamarin.Forms.TextAlignment.End:
                {
                    // End is fixed to Right rather than gravity End.
                    return GravityFlags.Right;
                }

                default:
                    return GravityFlags.Left;
            }
        }
    }
}
