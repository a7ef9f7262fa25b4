/*
 * Pairs an item's current state with its original state to record an update.
 */
namespace Velsara.Common.Util
{
    public static class UpdatedEnumerableItem
    {
        /// <summary>
        /// Lets the compiler infer both type arguments, for example Create(newDto, oldEntity).
        /// </summary>
        public static UpdatedEnumerableItem<TCurrent, TOriginal> Create<TCurrent, TOriginal>(
            TCurrent current,
            TOriginal original)
        {
            return new UpdatedEnumerableItem<TCurrent, TOriginal>(current, original);
        }
    }
    
    /// <summary> Updated enumerable item. </summary>
    public class UpdatedEnumerableItem<TCurrent, TOriginal>
    {
        /// <summary>
        /// Both values are fixed at construction and cannot be changed afterwards.
        /// </summary>
        public UpdatedEnumerableItem(TCurrent current, TOriginal original)
        {
            Current = current;
            Original = original;
        }

        public TCurrent Current { get; }

        public TOriginal Original { get; }
    }
}
