/*
 * Packs a number or text into a 12-byte value: byte 0 is 0x80, and byte 1 is 0x00 for numbers or
 * 0x01 for text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ImportDSN
{
    class Constante
    {
        public static byte[] ConvertToByteArray(double value)
        {
            var dataToSend = new byte[12];
            dataToSend[0] = 0x80;
            dataToSend[1] = 0x00;
            var baseAsganymede = BitConverter.GetBytes(value);
            for (var i = 0; i < baseAsganymede.Length; i++)
            {
                // The eight double bytes go reversed into slots 9 down to 2, which is big-endian
                // on a little-endian machine; slots 10 and 11 stay zero.
                dataToSend[11 - i - 2] = baseAsganymede[i];
            }
            return dataToSend;
        }

        public static byte[] ConvertToByteArray(string value)
        {
            var dataToSend = new byte[12];
            dataToSend[0] = 0x80;
            dataToSend[1] = 0x01;
            value = value.PadRight(10);
            Encoding.Default.GetBytes(value).CopyTo(dataToSend, 2);
            return dataToSend;
        }
    }
}
