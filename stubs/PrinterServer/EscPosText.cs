// Part of the network receipt printer stand-in: turns the bytes of an ESC/POS job into readable text.
using System.Collections.Generic;
using System.Text;

namespace PrinterServer
{
    public static class EscPosText
    {
        private const byte Esc = 0x1B;
        private const byte Gs = 0x1D;
        private const byte Fs = 0x1C;
        private const byte LineFeed = 0x0A;

        /// <summary>
        /// Drops the ESC, GS and FS commands with their parameters and every other control byte but
        /// the line feed, then decodes the rest from code page 852.
        /// </summary>
        public static string Decode(byte[] data)
        {
            var text = new List<byte>();
            var i = 0;

            while (i < data.Length)
            {
                var b = data[i];

                if (b == Esc || b == Gs || b == Fs)
                {
                    i += CommandLength(data, i);
                }
                else
                {
                    if (b >= 0x20 || b == LineFeed)
                    {
                        text.Add(b);
                    }

                    i++;
                }
            }

            return Encoding.GetEncoding(852).GetString(text.ToArray());
        }

        /// <summary>
        /// Length of the command at index, its parameters included: ESC @ (initialize) has none,
        /// ESC p (cash drawer) three, GS V 65/66 (cut after feed) two, FS and unknown codes none,
        /// the other ESC and GS commands (code page, bold, font, cut) one.
        /// </summary>
        private static int CommandLength(byte[] data, int index)
        {
            if (index + 1 >= data.Length)
            {
                return 1;
            }

            var prefix = data[index];
            var code = data[index + 1];

            if (prefix == Fs)
            {
                return 2;
            }

            if (prefix == Esc)
            {
                switch (code)
                {
                    case (byte)'@':
                        return 2;
                    case (byte)'p':
                        return 5;
                    case (byte)'t':
                    case (byte)'E':
                    case (byte)'M':
                    case (byte)'!':
                    case (byte)'a':
                    case (byte)'d':
                        return 3;
                    default:
                        return 2;
                }
            }

            switch (code)
            {
                case (byte)'V':
                    return index + 2 < data.Length && (data[index + 2] == 65 || data[index + 2] == 66) ? 4 : 3;
                case (byte)'!':
                    return 3;
                default:
                    return 2;
            }
        }
    }
}
