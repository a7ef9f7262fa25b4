/*
 * Descending direction: down-arrow resource text for display, DESC for SQL ORDER BY.
 */
namespace ralsaLio.Models.Orders.Directions
{
    public class DescOrderDirection : OrderDirectionBase
    {
        public override string DirectionName
            => Resources.Strings.ArrowDown;

        public override string SqlDirection
            => "DESC";
    }
}
