/*
 * Replaces a character the encoder cannot map with a single '?': the encoder calls Fallback, then
 * reads GetNextChar until Remaining reaches zero.
 */
using System.Collections.Generic;
using System.Text;

namespace Velsara.Common.Droid.Utils
{
    public class DroidEncoderFallbackBuffer : EncoderFallbackBuffer
    {
        private readonly List<char> encoded = new List<char>();
        private int nextIndex;

        public override int Remaining => encoded.Count - nextIndex;

        public override bool Fallback(char unknownChar, int index)
        {
            char replacement = '?';
            // Clearing first keeps one entry per fallback, so Remaining is 1 right after Fallback
            // and 0 after one GetNextChar.
            encoded.Clear();

            encoded.Add(replacement);
            nextIndex = 0;

            return true;
        }

        public override bool Fallback(char charUnknownHigh, char charUnknownLow, int index)
        {
            // A surrogate pair yields one '?', not two, in line with MaxCharCount of 1.
            return Fallback(charUnknownHigh, index);
        }

        public override char GetNextChar()
        {
            // Returning '\0' tells the encoder the replacement is used up.
            char c = '\0';

            if (nextIndex < encoded.Count)
            {
                c = encoded[nextIndex];
                nextIndex++;
            }

            return c;
        }

        public override bool MovePrevious()
        {
            if (nextIndex > 0)
            {
                nextIndex--;
                return true;
            }

            return false;
        }

        public override void Reset()
        {
            encoded.Clear();
            nextIndex = 0;
        }
    }
}
