/*
 * Encrypts or decrypts a whole byte array in memory. Both directions build the algorithm in the
 * same way, so Decrypt reverses Encrypt only with the same password and salt. The key and the IV
 * come from one PBKDF2 stream of 1000 iterations.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace cz.ZentaVia.Core.Cryptography
{
    public enum eSymetricAlgorithm
    {
        TripleDES
    }

    /// <summary>
    /// Symmetric encryption with key and IV derived (PBKDF2) from a password and a salt string
    /// (the salt must be at least 8 bytes of UTF-8).
    /// </summary>
    public static class SymmetricAlgorithmProvider
    {
        public static byte[] Encrypt(byte[] data, eSymetricAlgorithm algorithm, string password, string salt)
        {
            using (SymmetricAlgorithm alg = Create(algorithm, password, salt))
            {
                return Transform(data, alg.CreateEncryptor());
            }
        }

        public static byte[] Decrypt(byte[] data, eSymetricAlgorithm algorithm, string password, string salt)
        {
            using (SymmetricAlgorithm alg = Create(algorithm, password, salt))
            {
                return Transform(data, alg.CreateDecryptor());
            }
        }

        private static SymmetricAlgorithm Create(eSymetricAlgorithm algorithm, string password, string salt)
        {
            SymmetricAlgorithm alg;
            switch (algorithm)
            {
                // TripleDES defaults to a 192-bit key and a 64-bit block, so the derivation gives
                // 24 key bytes and then 8 IV bytes.
                case eSymetricAlgorithm.TripleDES: alg = TripleDES.Create(); break;
                // Reached only by enum values other than TripleDES, for example a casted integer.
                default: throw new NotImplementedException();
            }

            using (var keyBytes = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), 1000))
            {
                // The IV is made of the bytes that follow the key in the same derived stream;
                // swapping these two lines changes both values and breaks decryption of existing
                // data.
                alg.Key = keyBytes.GetBytes(alg.KeySize / 8);
                alg.IV = keyBytes.GetBytes(alg.BlockSize / 8);
            }
            return alg;
        }

        private static byte[] Transform(byte[] data, ICryptoTransform transform)
        {
            using (transform)
            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block before ToArray runs;
                // ToArray still works on the MemoryStream after it is closed.
                using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
