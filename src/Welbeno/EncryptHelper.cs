/*
 * Wraps AES, RSA and MD5 for strings, treating text as UTF-8 throughout. Both AES directions build
 * the cipher through CreateAes, so a key must encode to exactly 16 bytes, the only length both the
 * key and the IV accept; any other length throws CryptographicException. Ciphertext is Base64 on
 * encryption and either Base64 or hex on decryption.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Welbeno
{
    /// <summary>
    /// AES(CBC, PKCS7, 以密钥为 IV)、RSA(PKCS#1 v1.5) 与 MD5
    /// </summary>
    public static class EncryptHelper
    {
        public static string AESEncrypt(string text, string key)
        {
            using (var aes = CreateAes(key))
            using (var encryptor = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                // Five bytes of text pad to one 16-byte block, which Base64 turns into 24
                // characters.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string AESDecrypt(string text, string key)
        {
            return AESDecrypt(text, key, false);
        }

        /// <summary>
        /// hex 为 true 时密文为十六进制文本，否则为 Base64
        /// </summary>
        public static string AESDecrypt(string text, string key, bool hex)
        {
            // Hex input of odd length drops its last digit: "0a1" yields the single byte 0x0A.
            byte[] data = hex ? FromHex(text) : Convert.FromBase64String(text);
            using (var aes = CreateAes(key))
            using (var decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 用公钥(RSAKeyValue XML 的 UTF-8 字节)加密文本
        /// </summary>
        public static byte[] RSAEntryFromByte(string text, byte[] publicKey)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(Encoding.UTF8.GetString(publicKey));
                // With this padding the plaintext may be at most the modulus size minus 11 bytes,
                // 117 for a 1024-bit key; longer text throws CryptographicException.
                return rsa.Encrypt(Encoding.UTF8.GetBytes(text), false);
            }
        }

        public static string Md5Hex(string text)
        {
            using (var md5 = MD5.Create())
            {
                // Null hashes as the empty string.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                // BitConverter gives "0A-1B-..."; removing the dashes and lowering the case yields
                // 32 lowercase hex digits.
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        private static Aes CreateAes(string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            Aes aes = Aes.Create();
            aes.Key = keyBytes;
            aes.IV = keyBytes;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        private static byte[] FromHex(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }

    public static class WelbenoCoreExtensions
    {
        public static string ToDateTimeFormat(this DateTime value)
        {
            // HH gives a 24-hour clock.
            return value.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
