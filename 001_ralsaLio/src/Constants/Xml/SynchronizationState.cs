/*
 * Lower-case status strings for synchronization results: ok, error and warning.
 */
namespace ralsaLio.Constants.Xml
{
    public static class SynchronizationState
    {
        public const string Ok = "ok";
        public const string Error = "error";
        public const string Warning = "warning";
    }
}
