/*
 * Lists the supported line widths, each member's value being its character count.
 */
namespace Velsara.Print.Constants
{
   public enum PrinterNumberOfChars
   {
      NumberOfChars32 = 32,

      NumberOfChars36 = 36,

      NumberOfChars42 = 42,

      NumberOfChars48 = 48,

      NumberOfChars76 = 76,
   }
}
