namespace Velsara.Terminals.Utils
{
    /// <summary>
    /// CRC-16 with polynomial 0x1021, initial value 0, MSB first and no final XOR.
    /// </summary>
    internal class Crc16
    {
        internal static string CalculateCrc(byte[] data)
        {
            ushort crc = 0;

            for (int i = 0; i < data.Length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x8000) != 0)
                    {
                        crc = (ushort)((crc << 1) ^ 0x1021);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                }
            }

            // Uppercase hex padded to the four characters of the header's CRC field, so 0x0ABC
            // becomes "0ABC".
            return crc.ToString("X4");
        }
    }
}
