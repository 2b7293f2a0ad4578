using System;

namespace com.dorrelix.money2
{
    /// <summary>
    /// Byte array helpers for the server's spin blobs: base64 both ways and comparing checksums.
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// True when both arrays hold the same bytes; two nulls are the same, a null and an array
        /// are not.
        /// </summary>
        public static bool IsSame(this byte[] bytes, byte[] other)
        {
            if (bytes == null || other == null)
            {
                return bytes == other;
            }

            if (bytes.Length != other.Length)
            {
                return false;
            }

            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != other[i])
                {
                    return false;
                }
            }

            return true;
        }

        public static string ToBase64(this byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        public static byte[] Base64DecodeIntoBytes(this string base64)
        {
            return Convert.FromBase64String(base64);
        }
    }
}
