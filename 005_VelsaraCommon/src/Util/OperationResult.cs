/*
 * A generic value-plus-info result with factory helpers, including a string-info variant.
 */
namespace Velsara.Common.Util
{
    /// <summary> Result of an operation. </summary>
    public class OperationResult<TValue, TInfo>
    {
        public TValue Value { get; set; }

        public TInfo Info { get; set; }
    }

    public static class OperationResult
    {
        /// <summary>
        /// Builds a result from an explicit value and info object.
        /// </summary>
        public static OperationResult<TValue, TInfo> Create<TValue, TInfo>(
            TValue value,
            TInfo info)
        {
            return new OperationResult<TValue, TInfo>
            {
                Value = value,
                Info = info,
            };
        }

        /// <summary>
        /// Info is left null, meaning no message.
        /// </summary>
        public static StringInfoOperationResult<TValue> CreateWithStringInfo<TValue>(
            TValue value)
        {
            return new StringInfoOperationResult<TValue>
            {
                Value = value
            };
        }

        public static StringInfoOperationResult<TValue> CreateWithStringInfo<TValue>(
            TValue value,
            string message)
        {
            return new StringInfoOperationResult<TValue>
            {
                Value = value,
                Info = message,
            };
        }
    }
}
