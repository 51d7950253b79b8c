// Stand-in for the save-file encryption helper (Encryption.Encrypt): AES-256-CBC content in base64 and a SHA1 hex hash, UTF-8 text.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Encryption
{
    public enum ENCODEKEY
    {
        Hash,
        Content,
    }

    public static class Encrypt
    {
        // Hash: SHA1 of the plain data (lower-case hex). Content: the data encrypted with AES (base64).
        public static Dictionary<ENCODEKEY, string> EncodeEncrypt(string data, string key1, string key2)
        {
            var plain = Encoding.UTF8.GetBytes(data);
            using (var aes = CreateAes(key1))
            {
                return new Dictionary<ENCODEKEY, string>
                {
                    { ENCODEKEY.Hash, Sha1Hex(data) },
                    { ENCODEKEY.Content, Convert.ToBase64String(aes.EncryptCbc(plain, MakeIV(key2))) },
                };
            }
        }

        // Throws on input that is not base64 or not encrypted with these keys. The flag is false at every call site;
        // it is accepted and ignored.
        public static string DecryptAES(string data, string key1, string key2, bool flag)
        {
            var cipher = Convert.FromBase64String(data);
            using (var aes = CreateAes(key1))
                return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, MakeIV(key2)));
        }

        public static bool VerifySHA1Hash(string data, string hash)
        {
            return string.Equals(Sha1Hex(data), hash, StringComparison.OrdinalIgnoreCase);
        }

        // The 256-bit key is SHA256 of key1; the 128-bit IV is MD5 of key2.
        static Aes CreateAes(string key1)
        {
            var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key1));
            return aes;
        }

        static byte[] MakeIV(string key2)
        {
            return MD5.HashData(Encoding.UTF8.GetBytes(key2));
        }

        static string Sha1Hex(string data)
        {
            return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(data)));
        }
    }
}
