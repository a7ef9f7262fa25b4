namespace Velsara.Common.Util
{
    /// <summary> Operation result of bool type. </summary>
    public class BoolOperationResult<TInfo> : OperationResult<bool, TInfo>
    {
    }

    /// <summary> Operation result with bool value and string info. </summary>
    public class BoolWithMessageOperationResult : BoolOperationResult<string>
    {
        /// <summary> Success result. </summary>
        public static BoolWithMessageOperationResult Success()
        {
            // Success leaves Info null; only Error fills it.
            return new BoolWithMessageOperationResult
            {
                Value = true,
            };
        }

        /// <summary> Error result with specified message. </summary>
        public static BoolWithMessageOperationResult Error(string message)
        {
            // Failure is signalled by Value being false; Info carries the reason.
            return new BoolWithMessageOperationResult
            {
                Value = false,
                Info = message,
            };
        }
    }
}
