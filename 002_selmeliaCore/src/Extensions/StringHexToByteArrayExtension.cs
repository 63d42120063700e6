/*
 * Decodes a hex string two characters per byte: "0A1F" gives { 0x0A, 0x1F }, and an odd length
 * makes the last Substring throw.
 */
using System;
using System.Linq;

namespace selmelia.Core.Extensions
{
    public static class StringHexToByteArrayExtension
    {
        public static byte[] StringToByteArray(this String hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
    }
}
