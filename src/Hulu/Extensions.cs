/*
 * Provides conversion helpers and a random string generator. On null or bad input, ToStringNew,
 * ToInt and ToPoint fall back to an empty string, a default or Point.Empty instead of throwing.
 * GetRandomChar maps bytes from a cryptographic generator onto 62 letters and digits.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;

namespace Hulu
{
    public static class Extensions
    {
        /// <summary>
        /// null 安全的文本，JToken 与普通对象都可
        /// </summary>
        public static string ToStringNew(this object value)
        {
            return value == null ? "" : value.ToString();
        }

        public static int ToInt(this string text, int defaultValue)
        {
            int result;
            // Null, "12x" or a value beyond int range all return defaultValue.
            return int.TryParse(text, out result) ? result : defaultValue;
        }

        /// <summary>
        /// 读 "X,Y"，无法解析时为 Point.Empty
        /// </summary>
        public static Point ToPoint(this string text)
        {
            // "3,4" gives Point(3, 4); "3", "3,4,5" and null give Point.Empty.
            string[] parts = (text ?? "").Split(',');
            int x, y;
            if (parts.Length == 2 && int.TryParse(parts[0], out x) && int.TryParse(parts[1], out y))
            {
                return new Point(x, y);
            }
            return Point.Empty;
        }

        public static bool IsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        public static string ToMd5(this string text)
        {
            return Welbeno.EncryptHelper.Md5Hex(text);
        }
    }

    public static class PublicHelper
    {
        private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static string GetRandomChar(int length)
        {
            byte[] bytes = new byte[length];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            StringBuilder sb = new StringBuilder(length);
            foreach (byte b in bytes)
            {
                // Each byte picks a character by remainder: byte 70 gives index 8, the letter I; a
                // length of 0 returns an empty string.
                sb.Append(Chars[b % Chars.Length]);
            }
            return sb.ToString();
        }
    }
}
