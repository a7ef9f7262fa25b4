/*
 * Outcome of an operation: a success flag, an optional message and an optional exception. Static
 * factories build the plain or typed form, and the typed form adds a value. The factories only set
 * the listed properties; the rest keep their defaults (null, or default(TResult) for Value). All
 * properties stay settable afterwards.
 */
using System;

namespace Velsara.Common.Util
{
    public class CommonOperationResult
    {
        public bool IsOk { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// Success with a value and no message.
        /// </summary>
        public static CommonOperationResult<TResult> OkWithValue<TResult>(TResult value)
        {
            return new CommonOperationResult<TResult>
            {
                IsOk = true,
                Value = value,
            };
        }

        public static CommonOperationResult Ok(string message = null)
        {
            return new CommonOperationResult
            {
                IsOk = true,
                Message = message,
            };
        }

        /// <summary>
        /// Typed success without a value, so Value stays default(TResult); for example,
        /// Ok&lt;int&gt;() gives Value 0.
        /// </summary>
        public static CommonOperationResult<TResult> Ok<TResult>(string message = null)
        {
            return new CommonOperationResult<TResult>
            {
                IsOk = true,
                Message = message,
            };
        }

        /// <summary>
        /// Typed failure; Value stays default(TResult) and Exception stays null.
        /// </summary>
        public static CommonOperationResult<TResult> Error<TResult>(string message)
        {
            return new CommonOperationResult<TResult>
            {
                IsOk = false,
                Message = message,
            };
        }

        public static CommonOperationResult<TResult> Error<TResult>(string message, Exception ex)
        {
            return new CommonOperationResult<TResult>
            {
                IsOk = false,
                Message = message,
                Exception = ex,
            };
        }

        /// <summary>
        /// Failure that still carries a value, for example a partial result alongside the error
        /// message.
        /// </summary>
        public static CommonOperationResult<TResult> ErrorWithValue<TResult>(string message, TResult result)
        {
            return new CommonOperationResult<TResult>
            {
                IsOk = false,
                Message = message,
                Value = result,
            };
        }

        public static CommonOperationResult<TResult> ErrorWithValue<TResult>(string message, Exception ex, TResult value)
        {
            return new CommonOperationResult<TResult>
            {
                IsOk = false,
                Message = message,
                Exception = ex,
                Value = value,
            };
        }

        public static CommonOperationResult Error(string message)
        {
            return new CommonOperationResult
            {
                IsOk = false,
                Message = message,
            };
        }

        /// <summary>
        /// Message stays null here, so callers that read Message need a fallback to Exception.
        /// </summary>
        public static CommonOperationResult Error(Exception exception)
        {
            return new CommonOperationResult
            {
                IsOk = false,
                Exception = exception,
            };
        }

        /// <summary>
        /// Sets both the message and the exception on a failed result.
        /// </summary>
        public static CommonOperationResult Error(string message, Exception exception)
        {
            return new CommonOperationResult
            {
                IsOk = false,
                Message = message,
                Exception = exception,
            };
        }
    }
}
