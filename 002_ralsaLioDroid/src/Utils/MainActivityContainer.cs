/*
 * Holds one static, settable MainActivity reference shared across the app.
 */
namespace ralsaLio.Droid.Utils
{
    public class MainActivityContainer
    {
        public static MainActivity MainActivity { get; set; }
    }
}
