namespace Velsara.Common.Util
{
    /// <summary> Operation result with string info. </summary>
    public class StringInfoOperationResult<TValue> : OperationResult<TValue, string>
    {
    }
}
