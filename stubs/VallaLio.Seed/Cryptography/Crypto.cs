// Stand-in for the maker's VallaLio.Seed framework: reversible encoding of stored tokens and codes,
// handed on to AES from the .NET base library. The mode picks the key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace VallaLio.Seed.Cryptography
{
    public static class Crypto
    {
        private static byte[] Key(int mode)
        {
            return SHA256.HashData(Encoding.UTF8.GetBytes("VallaLio.Seed.Cryptography." + mode));
        }

        /// <summary>Encodes clear text; the same text and mode always give the same result. Null stays null.</summary>
        public static string Encode(string clearText, int mode)
        {
            if (clearText == null) return null;
            using (var aes = Aes.Create())
            {
                aes.Key = Key(mode);
                return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(clearText), PaddingMode.PKCS7));
            }
        }

        public static string Decode(string encoded, int mode)
        {
            if (encoded == null) return null;
            using (var aes = Aes.Create())
            {
                aes.Key = Key(mode);
                return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(encoded), PaddingMode.PKCS7));
            }
        }
    }
}
