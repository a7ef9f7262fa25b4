/*
 * XML error codes with explicit, non-contiguous numbers; Unknown is -1.
 */
namespace ralsaLio.Constants.Xml
{
    public enum XmlErrorCode
    {
        Unknown = -1,
        AccessToAgendaDenied = 101,
        DeviceIdSettingFailed = 104,
        WrongCashboxName = 115, 
        WrongDeviceId = 126,
    }
}
