/*
 * Enumerates printer families; members take implicit values from zero, with Common first.
 */
namespace Velsara.Print.Constants
{
   public enum PrinterType
   {
      Common,
      StarMicronics,
      SunmiTerminal,
      Intermec,
   }
}
