/*
 * Runs the library's own nonpublic test program through reflection and checks its console output.
 * Then checks that the RSA-SHA256 signature description, once registered with CryptoConfig, signs
 * and verifies.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using cz.ZentaVia.Core;
using cz.ZentaVia.Core.Cryptography;
using Xunit;

namespace Backend.Tests.Core011
{
    public class CryptographyTests
    {
        [Fact]
        public void TestProgramEncryptsAndDecryptsItsText()
        {
            // Finds the static nonpublic Main of cz.ZentaVia.Core.Test in the assembly that holds
            // StringUtils; GetMethod returns null if that method is absent.
            var main = typeof(StringUtils).Assembly.GetType("cz.ZentaVia.Core.Test").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is captured; the finally block restores the original writer even if
            // Main throws.
            Console.SetOut(output);
            try { main.Invoke(null, new object[] { new string[0] }); }
            finally { Console.SetOut(console); }

            var lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("testěščáýíšáčý+éíš", lines[1]);
            // The ciphertext must not just be the plain text in UTF-8, so the first line really is
            // encrypted.
            Assert.NotEqual(lines[1], System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(lines[0])));
        }

        [Fact]
        public void RsaSha256SignatureDescriptionSignsAndVerifies()
        {
            // Registering under the xmldsig rsa-sha256 URI is what lets CreateFromName on the next
            // line resolve to this description.
            CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
            var description = (SignatureDescription)CryptoConfig.CreateFromName("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var hash = description.CreateDigest().ComputeHash(new byte[] { 1, 2, 3 });
                var signature = description.CreateFormatter(rsa).CreateSignature(hash);
                Assert.True(description.CreateDeformatter(rsa).VerifySignature(hash, signature));
                // PKCS#1 v1.5 signatures are deterministic, so the formatter's output must match
                // SignHash with the SHA256 OID byte for byte.
                Assert.Equal(signature, rsa.SignHash(hash, CryptoConfig.MapNameToOID("SHA256")));
                Assert.Throws<ArgumentNullException>(() => description.CreateFormatter(null));
            }
        }
    }
}
