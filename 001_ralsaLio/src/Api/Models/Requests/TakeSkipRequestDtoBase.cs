/*
 * Adds optional Take and Skip paging counts on top of ModifiedDate.
 */
namespace ralsaLio.Api.Models.Requests
{
    public abstract class TakeSkipRequestDtoBase : ModifiedDateRequestDtoBase
    {
        public int? Take { get; set; }

        public int? Skip { get; set; }
    }
}
