/*
 * Pairs a direction's display label with its SQL ORDER BY keyword.
 */
namespace ralsaLio.Models.Orders.Directions
{
    public abstract class OrderDirectionBase
    {
        public abstract string DirectionName { get; }

        public abstract string SqlDirection { get; }
    }
}
