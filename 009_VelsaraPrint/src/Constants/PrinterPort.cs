/*
 * Enumerates printer transports; members take implicit values from zero in declared order.
 */
namespace Velsara.Print.Constants
{
   public enum PrinterPort
   {
      BT,
      USB,
      TCP,
      BLE,
      PDF,
      SMB,
      OS,
   }
}
