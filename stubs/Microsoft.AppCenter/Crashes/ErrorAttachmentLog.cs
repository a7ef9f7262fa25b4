// Stand-in for Microsoft.AppCenter.Crashes' ErrorAttachmentLog: the app passes none.
namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
    }
}
