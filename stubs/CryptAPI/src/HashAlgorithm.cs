// Stand-in for the outside CryptAPI library (no package serves it): only the members the
// configurator calls, doing the real work over System.Security.Cryptography.
using System;
using System.Text;

namespace CryptAPI
{
    /// <summary>
    /// SHA-512 crypt as glibc's crypt(3) computes it for "$6$" salts (U. Drepper's
    /// "Unix crypt using SHA-256 and SHA-512"), with the default 5000 rounds.
    /// </summary>
    public class HashAlgorithm
    {
        private const int Rounds = 5000;
        private const int MaxSaltLength = 16;
        private const string Base64Characters = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        private readonly Algorithm algorithm;

        public HashAlgorithm(Algorithm algorithm)
        {
            this.algorithm = algorithm;
        }

        /// <summary>
        /// Returns "$6$salt$hash" for the password; only the first 16 characters of the salt count.
        /// </summary>
        public string Encrypt(string password, string salt)
        {
            byte[] key = Encoding.UTF8.GetBytes(password);
            if (salt.Length > MaxSaltLength)
                salt = salt.Substring(0, MaxSaltLength);
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);

            byte[] b = Sha512(key, saltBytes, key);

            var a = new IncrementalBuffer();
            a.Add(key);
            a.Add(saltBytes);
            a.AddRepeated(b, key.Length);
            for (int count = key.Length; count > 0; count >>= 1)
                a.Add((count & 1) != 0 ? b : key);
            byte[] digest = a.Hash();

            var dp = new IncrementalBuffer();
            for (int i = 0; i < key.Length; i++)
                dp.Add(key);
            byte[] p = Repeat(dp.Hash(), key.Length);

            var ds = new IncrementalBuffer();
            for (int i = 0; i < 16 + digest[0]; i++)
                ds.Add(saltBytes);
            byte[] s = Repeat(ds.Hash(), saltBytes.Length);

            for (int round = 0; round < Rounds; round++)
            {
                var c = new IncrementalBuffer();
                c.Add((round & 1) != 0 ? p : digest);
                if (round % 3 != 0)
                    c.Add(s);
                if (round % 7 != 0)
                    c.Add(p);
                c.Add((round & 1) != 0 ? digest : p);
                digest = c.Hash();
            }

            var result = new StringBuilder("$6$").Append(salt).Append('$');
            for (int i = 0; i < 21; i++)
            {
                int x = i, y = i + 21, z = i + 42;
                switch (i % 3)
                {
                    case 0: AppendBase64(result, digest[x], digest[y], digest[z], 4); break;
                    case 1: AppendBase64(result, digest[y], digest[z], digest[x], 4); break;
                    default: AppendBase64(result, digest[z], digest[x], digest[y], 4); break;
                }
            }
            AppendBase64(result, 0, 0, digest[63], 2);

            return result.ToString();
        }

        private static byte[] Sha512(params byte[][] parts)
        {
            var buffer = new IncrementalBuffer();
            foreach (byte[] part in parts)
                buffer.Add(part);
            return buffer.Hash();
        }

        /// <summary>
        /// The digest repeated (and cut) to the given length.
        /// </summary>
        private static byte[] Repeat(byte[] digest, int length)
        {
            var result = new byte[length];
            for (int i = 0; i < length; i++)
                result[i] = digest[i % digest.Length];
            return result;
        }

        private static void AppendBase64(StringBuilder output, byte b2, byte b1, byte b0, int count)
        {
            int w = (b2 << 16) | (b1 << 8) | b0;
            for (int i = 0; i < count; i++)
            {
                output.Append(Base64Characters[w & 0x3f]);
                w >>= 6;
            }
        }

        /// <summary>
        /// Collects the bytes fed to one SHA-512 computation.
        /// </summary>
        private class IncrementalBuffer
        {
            private readonly System.Security.Cryptography.IncrementalHash hash =
                System.Security.Cryptography.IncrementalHash.CreateHash(System.Security.Cryptography.HashAlgorithmName.SHA512);

            public void Add(byte[] data)
            {
                hash.AppendData(data);
            }

            /// <summary>
            /// Adds the 64-byte digest as often as it fits in length, then its first remaining bytes.
            /// </summary>
            public void AddRepeated(byte[] digest, int length)
            {
                int count = length;
                for (; count > 64; count -= 64)
                    hash.AppendData(digest);
                hash.AppendData(digest, 0, count);
            }

            public byte[] Hash()
            {
                return hash.GetHashAndReset();
            }
        }
    }
}
