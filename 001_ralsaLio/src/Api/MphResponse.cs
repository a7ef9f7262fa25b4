namespace ralsaLio.Api
{
    /// <summary>
    /// Common response envelope; Result is meaningful when Successful is true, Exception when it is
    /// false.
    /// </summary>
    public class MphResponse<T>
    {
        /// <summary>
        /// Response is successful or has errors
        /// </summary>
        public bool Successful { get; set; }

        /// <summary>
        /// HTTP response status
        /// </summary>
        public int? Status { get; set; }

        /// <summary>
        /// Response message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The Result returned from Successful requests
        /// </summary>
        public T Result { get; set; }

        /// <summary>
        /// The Result returned from error requests
        /// </summary>
        public MphException Exception { get; set; }
    }
}
