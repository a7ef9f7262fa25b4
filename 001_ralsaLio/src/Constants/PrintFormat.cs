/*
 * Print page formats: A4 (0) or Paragon (1).
 */
namespace ralsaLio.Constants
{
    public enum PrintFormat
    {
        A4,
        Paragon,
    }
}
