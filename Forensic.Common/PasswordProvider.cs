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
            string city = string.Empty;
            string str = "ABCDEFGHILMNOPQRSTUVZXYJKW0123456789abcdefghilmnopqrstuvzxyjkw";

            SecureRandom rnd = new SecureRandom();
            for (int I = 0; I < 8; I++)
            {

                int index = rnd.Next(0, str.Length);
                city += str[index];
            }
            return city;
        }
        public static string Encrypt(string text)
        {
            string key = "REPLACE_WITH_KEY";
            var passwordHash = BouncyCastleCrypto(true, Encoding.UTF8.GetBytes(text), key);

            return Convert.ToBase64String(passwordHash);

        }
        public static string Decrypt(string text)
        {
            string key = "REPLACE_WITH_KEY";

            var passwordHash = BouncyCastleCrypto(false, Convert.FromBase64String(text), key);
            return Encoding.UTF8.GetString(passwordHash, 0, passwordHash.Length);
        }

        private static byte[] BouncyCastleCrypto(bool forEncrypt, byte[] input, string key)
        {
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new AesEngine());
            var inputBytes = Encoding.UTF8.GetBytes(key);

            cipher.Init(forEncrypt, new KeyParameter(inputBytes));
            return cipher.DoFinal(input);
        }
    }
}
