/*
 * Scanner kinds whose display names come from the Strings resource keys ScannerCamera and
 * ScannerBroadcast.
 */
using ralsaLio.Resources;
using System.ComponentModel.DataAnnotations;

namespace ralsaLio.Constants
{
    public enum ScannerTypeEnum
    {
        [Display(Name = "ScannerCamera", ResourceType = typeof(Strings))]
        Camera,
        [Display(Name = "ScannerBroadcast", ResourceType = typeof(Strings))]
        Broadcast
    }
}
