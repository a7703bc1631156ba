/*
 * Console check that TripleDES encryption through SymmetricAlgorithmProvider round-trips: it
 * encrypts a UTF-8 string with two password masks and prints the Base64 ciphertext. It then
 * decrypts with the same masks and prints the text.
 */
using System.Text;
using System;
using cz.ZentaVia.Core.Cryptography;

namespace cz.ZentaVia.Core
{
    class Test
    {
        static void Main(string[] args)
        {
            string pwMask1 = "<password-mask-1>";
            string pwMask2 = "<password-mask-2>";

            // Accented characters take several UTF-8 bytes, so the byte encoding is exercised too.
            string test = @"testěščáýíšáčý+éíš";

            var encBytes = SymmetricAlgorithmProvider.Encrypt(Encoding.UTF8.GetBytes(test), eSymetricAlgorithm.TripleDES, pwMask1, pwMask2);
            Console.WriteLine(Convert.ToBase64String(encBytes));
            var decBytes = SymmetricAlgorithmProvider.Decrypt(encBytes, eSymetricAlgorithm.TripleDES, pwMask1, pwMask2);
            Console.WriteLine(Encoding.UTF8.GetString(decBytes));
        }
    }
}
