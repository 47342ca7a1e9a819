/*
 * Hashes a string's UTF-8 bytes with CRC-32 and returns eight uppercase hex digits.
 */
using System.IO.Hashing;
using System.Text;

namespace vorpUpdater
{
    internal class CRC32
    {
        public static string CRC32OfString(string text)
        {
            return Crc32.HashToUInt32(Encoding.UTF8.GetBytes(text)).ToString("X8");
        }
    }
}
