/*
 * Encrypts strings with Triple DES in CBC mode and PKCS7 padding and writes the ciphertext as
 * lowercase hex; Decrypt reverses the steps with the same key and the same fixed IV. The
 * one-argument overloads use defaultKey, while Config passes its own key, so text must be
 * decrypted with the key that encrypted it. Null or empty input gives null both ways. Because the
 * IV is fixed, the same text and key always give the same hex.
 */
using System;
using System.Data;
using System.IO;
using System.Web.Security;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace RecordDataService
{
    /// <summary>
    /// 提供对字符串加密解密。
    /// </summary>
    public class EncryptString
    {

        // placeholder key: replace with the deployment key
        public static readonly byte[] defaultKey = new byte[] { 
            0x01, 0x02, 0x03, 0x04, 0x05, 0x06,
            0x07, 0x08, 0x09, 0x0A, 0x0B, 
            0x0C, 0x0D, 0x0E, 0x0F, 0x10, 
            0x11, 0x12, 0x13, 0x14, 0x15, 
            0x16, 0x17, 0x18 };

        /// <summary>
        /// 对字符串进行加密
        /// </summary>
        /// <param name="input">输入字符串</param>
        /// <returns>加密后字符串</returns>
        public static string Encrypt(string input)
        {
            return Encrypt(input, defaultKey);
        }

        public static string Encrypt(string input, byte[] Key)
        {

            if (string.IsNullOrEmpty(input))
            { return null; }

            string output = "";

            TripleDES des = TripleDES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;

            ICryptoTransform ct;

            MemoryStream ms;
            CryptoStream cs;

            byte[] byt;
            // This IV must equal the one in Decrypt byte for byte, or the first block decrypts
            // wrongly.
            byte[] iv = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x01, 0x02 };


            ct = des.CreateEncryptor(Key, iv);
            byt = Encoding.GetEncoding("utf-8").GetBytes(input);
            ms = new MemoryStream();

            cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);

            cs.Write(byt, 0, byt.Length);
            // FlushFinalBlock adds the padding, so the ciphertext is a whole number of 8-byte
            // blocks. For example, 5 UTF-8 bytes give 8 bytes and 16 hex characters, and 8 bytes
            // give 16 bytes and 32 hex characters.
            cs.FlushFinalBlock();
            cs.Close();
            byte[] b = ms.ToArray();
            for (int i = 0; i < b.Length; i++)
            {
                // ToString("x") drops leading zeros, so PadLeft keeps two characters per byte:
                // 0x0A becomes "0a", not "a".
                output += b[i].ToString("x").PadLeft(2, '0');
            }

            return output;
        }

        public static string Decrypt(string input, byte[] Key)
        {
            if (string.IsNullOrEmpty(input))
            { return null; }

            TripleDES des = TripleDES.Create();
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;

            ICryptoTransform ct;
            MemoryStream ms;
            CryptoStream cs;
            byte[] iv = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x01, 0x02 };

            ct = des.CreateDecryptor(Key, iv);
            if (input.Length <= 1) { throw new Exception("encrypted HEX string is too short!"); }
            // Integer division drops an odd trailing character: 33 characters give 16 bytes.
            byte[] byt = new byte[input.Length / 2];
            for (int i = 0; i < byt.Length; i++)
            {
                // Non-hex characters make Convert.ToByte throw a FormatException.
                byt[i] = Convert.ToByte(input.Substring(i * 2, 2), 16);
            }
            ms = new MemoryStream();
            cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
            cs.Write(byt, 0, byt.Length);
            // With the wrong key or altered data, the padding check here can throw a
            // CryptographicException.
            cs.FlushFinalBlock();

            cs.Close();

            return Encoding.GetEncoding("utf-8").GetString(ms.ToArray());
        }
        /// <summary>
        /// 字符串解密。
        /// </summary>
        /// <param name="input">输入字符串</param>
        /// <returns>解密后字符串</returns>
        public static string Decrypt(string input)
        {
            return Decrypt(input, defaultKey);
        }

        // 构造函数
        public EncryptString()
        {
        }
    }
}
