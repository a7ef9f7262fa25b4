// Stands in for 006's DroidStringEncoder (Velsara.Common.Droid, Android, not built): a string in
// the named code page, one character at a time, with '?' for what the code page lacks.
using System.Collections.Generic;
using System.Text;
using Velsara.Common.Interfaces;

namespace Host.Droid
{
    public class HostStringEncoder : IStringEncoder
    {
        public byte[] EncodeString(string input, string encodingName)
        {
            Encoding encoding = Encoding.GetEncoding(encodingName, new EncoderReplacementFallback("?"), DecoderFallback.ReplacementFallback);
            List<byte> result = new List<byte>();
            foreach (char c in input)
            {
                result.AddRange(encoding.GetBytes(new[] { c }));
            }

            return result.ToArray();
        }
    }
}
