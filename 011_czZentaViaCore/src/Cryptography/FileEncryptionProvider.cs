using System;
using System.IO;
using System.Security.Cryptography;

namespace cz.ZentaVia.Core.Cryptography
{
    /// <summary>
    /// Information about the original file, stored encrypted at the start of the file content
    /// </summary>
    public class EncryptedFileHeader
    {
        public string FileName { get; set; }

        public long FileSize { get; set; }
    }

    /// <summary>
    /// Writes password protected files. File layout: 16 bytes of random salt, then AES-256 (CBC,
    /// PKCS7) with key and IV derived (PBKDF2, given iterations) from the password and the salt,
    /// over the header (BinaryWriter: FileName as string, FileSize as Int64) followed by the data.
    /// </summary>
    public static class FileEncryptionProvider
    {
        private const int SaltLength = 16;

        public static void WriteFile(string path, EncryptedFileHeader header, Stream stream, string password, int iterations)
        {
            byte[] salt = new byte[SaltLength];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }

            using (Aes aes = Aes.Create())
            using (Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes(password, salt, iterations))
            {
                aes.Key = keyBytes.GetBytes(32);
                aes.IV = keyBytes.GetBytes(aes.BlockSize / 8);

                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    fileStream.Write(salt, 0, salt.Length);
                    using (CryptoStream cryptoStream = new CryptoStream(fileStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (BinaryWriter writer = new BinaryWriter(cryptoStream))
                    {
                        writer.Write(header.FileName ?? string.Empty);
                        writer.Write(header.FileSize);
                        writer.Flush();
                        stream.CopyTo(cryptoStream);
                    }
                }
            }
        }
    }
}
