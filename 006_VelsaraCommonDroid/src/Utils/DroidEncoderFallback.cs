/*
 * Gives each encoder a fresh replacement buffer; MaxCharCount is 1 because every unmappable
 * character becomes exactly one '?'.
 */
using System.Text;

namespace Velsara.Common.Droid.Utils
{
    public class DroidEncoderFallback : EncoderFallback
    {
        public override int MaxCharCount => 1;

        public override EncoderFallbackBuffer CreateFallbackBuffer()
        {
            return new DroidEncoderFallbackBuffer();
        }
    }
}
