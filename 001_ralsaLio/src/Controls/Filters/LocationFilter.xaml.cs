/*
 * Base grid type for filter controls, such as the status filter, that carries a settable integer
 * Order.
 */
namespace ralsaLio.Controls.Filters
{
    public class PartialFilter : Xamarin.Forms.Grid
    {
        public int Order { get; set; }
    }
}
