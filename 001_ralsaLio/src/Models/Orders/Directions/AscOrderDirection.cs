/*
 * Ascending direction: up-arrow resource text for display, ASC for SQL ORDER BY.
 */
namespace ralsaLio.Models.Orders.Directions
{
    public class AscOrderDirection : OrderDirectionBase
    {
        public override string DirectionName
            => Resources.Strings.ArrowUp;

        public override string SqlDirection
            => "ASC";
    }
}
