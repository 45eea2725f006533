/*
 * Makes random passwords and encrypts or decrypts text with AES through BouncyCastle. Encrypt
 * returns Base64 text, and Decrypt takes that Base64 form back to UTF-8 text.
 */
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Security;
using System;
using System.Text;

namespace Forensic.Common
{


    public static class PasswordProvider
    {
        public static string GeneraPassword()
        {
            string password = string.Empty;
            // 62 characters in total: 26 uppercase letters, 10 digits and 26 lowercase letters.
            string str = "ABCDEFGHILMNOPQRSTUVZXYJKW0123456789abcdefghilmnopqrstuvzxyjkw";

            SecureRandom rnd = new SecureRandom();
            for (int i = 0; i < 8; i++)
            {

                // The upper bound is exclusive, so the index runs from 0 to 61. The loop makes 8
                // characters.
                int index = rnd.Next(0, str.Length);
                password += str[index];
            }
            return password;
        }
        public static string Encrypt(string text)
        {
            string key = "REPLACE_WITH_KEY";
            var encrypted = BouncyCastleCrypto(true, Encoding.UTF8.GetBytes(text), key);

            return Convert.ToBase64String(encrypted);

        }
        public static string Decrypt(string text)
        {
            string key = "REPLACE_WITH_KEY";

            // Throws if the input is not valid Base64, or if the padding check fails after
            // decryption.
            var decrypted = BouncyCastleCrypto(false, Convert.FromBase64String(text), key);
            return Encoding.UTF8.GetString(decrypted, 0, decrypted.Length);
        }

        private static byte[] BouncyCastleCrypto(bool forEncrypt, byte[] input, string key)
        {
            // Uses the default PKCS7 padding with no IV, so each 16-byte block is enciphered on
            // its own.
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new AesEngine());
            // The key's UTF-8 byte length must be 16, 24 or 32 for AES to accept it.
            var keyBytes = Encoding.UTF8.GetBytes(key);

            cipher.Init(forEncrypt, new KeyParameter(keyBytes));
            return cipher.DoFinal(input);
        }
    }
}
