/*
 * Adds a typed value to the common operation result.
 */
namespace Velsara.Common.Util
{
    public class CommonOperationResult<TResult> : CommonOperationResult
    {
        public TResult Value { get; set; }
    }
}
