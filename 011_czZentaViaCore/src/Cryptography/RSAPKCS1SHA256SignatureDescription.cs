/*
 * Describes RSA signatures with PKCS#1 v1.5 padding over SHA-256 digests. The constructor records
 * the key, digest, formatter and deformatter type names, and the two factory overrides wrap a
 * non-null key in a PKCS#1 formatter or deformatter already set to SHA-256.
 */
using System;
using System.Security.Cryptography;

namespace cz.ZentaVia.Core.Cryptography
{
    public class RSAPKCS1SHA256SignatureDescription : SignatureDescription
    {
        public RSAPKCS1SHA256SignatureDescription()
        {
            KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            DigestAlgorithm = typeof(SHA256Managed).FullName;
            FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            RSAPKCS1SignatureDeformatter item = new RSAPKCS1SignatureDeformatter(key);
            // The hash name must agree with the SHA-256 digest named in the constructor, since the
            // deformatter checks a hash value of that algorithm.
            item.SetHashAlgorithm("SHA256");
            return item;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            RSAPKCS1SignatureFormatter item = new RSAPKCS1SignatureFormatter(key);
            item.SetHashAlgorithm("SHA256");
            return item;
        }
    }
}
