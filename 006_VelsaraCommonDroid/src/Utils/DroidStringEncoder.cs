/*
 * Encodes a string under a named encoding, replacing unmappable characters with '?', and returns
 * all bytes as one array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velsara.Common.Extensions;
using Velsara.Common.Interfaces;

namespace Velsara.Common.Droid.Utils
{
    public class DroidStringEncoder : IStringEncoder
    {
        public byte[] EncodeString(string input, string encodingName)
        {
            Encoding encoding = Encoding.GetEncoding(encodingName, new DroidEncoderFallback(), DecoderFallback.ReplacementFallback);
            List<byte> result = new List<byte>();
            // Each character is encoded alone and its bytes appended in input order; "ab" gives
            // [bytes of 'a', bytes of 'b'].
            input.Select(c => encoding.GetBytes(new[] { c }))
                .ForEach(i => result.AddRange(i));

            return result.ToArray();
        }
    }
}
