/*
 * Splits a buffer into records, each a four-byte big-endian length followed by that many payload
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Deema
{
    public static class UtilitiesDM
    {
        public static List<byte[]> parseToByteArray(byte[] data)
        {
            List<byte[]> result = new List<byte[]>();
            int lastIndex = 0;
            // For example, 00 00 00 02 41 42 00 00 00 01 43 yields the records 41 42 and 43 as
            // lastIndex goes 0, 6, 11. An empty buffer yields an empty list, and truncated data
            // makes Array.Copy throw.
            while (lastIndex < data.Length)
            {
                byte[] lengthBytes = new byte[4];
                Array.Copy(data, lastIndex, lengthBytes, 0, 4);
                Array.Reverse(lengthBytes);
                int valueLength = BitConverter.ToInt32(lengthBytes, 0);
                byte[] valueBytes = new byte[valueLength];
                Array.Copy(data, lastIndex + 4, valueBytes, 0, valueLength);
                result.Add(valueBytes);
                lastIndex = lastIndex + 4 + valueLength;
            }
            return result;
        }
    }
}
