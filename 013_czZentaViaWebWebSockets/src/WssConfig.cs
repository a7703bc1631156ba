using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Authentication;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Contains configuration for WssServer
    /// </summary>
    public class WssConfig
    {
        private RemoteCertificateValidationCallback _certificateValidation;
        
        /// <summary>
        /// Certificate used for encrypting communication
        /// </summary>
        public X509Certificate2 Certificate { get; set; }
        
        /// <summary>
        /// Sets function for validating certificates sent by clients
        /// </summary>
        public RemoteCertificateValidationCallback CertificateValidation {
            get { return _certificateValidation; }
            set { this._certificateValidation = value; }
        }
        
        /// <summary>
        /// Ssl Protocols supported by the server
        /// </summary>
        public SslProtocols Protocols { get; set; }

        /// <summary>
        /// Private; both public constructors chain to it, so every instance starts with these
        /// defaults.
        /// </summary>
        private WssConfig()
        {
            // Defaults to TLS 1.1 and 1.2. Set Protocols after construction to change this.
            this.Protocols = SslProtocols.Tls11 | SslProtocols.Tls12;
            this._certificateValidation = DefaultCertificateValidation;
        }
        
        /// <summary>
        /// Creates new instance of WssConfig
        /// </summary>
        /// <param name="certPath">Path of certificate used for encryption</param>
        /// <param name="password">Password to certificate</param>
        public WssConfig(string certPath, string password) : this()
        {
            // Throws CryptographicException when the file cannot be read or the password is wrong.
            this.Certificate = new X509Certificate2(certPath, password);
        }

        /// <summary>
        /// Creates new instance of WssConfig
        /// </summary>
        /// <param name="cert">Certificate used for encryption</param>
        public WssConfig(X509Certificate2 cert) : this()
        {
            this.Certificate = cert;
        }

        /// <summary>
        /// Certificate validation that accepts clients without certificate or with a valid one
        /// </summary>
        private bool DefaultCertificateValidation(object sender, X509Certificate certificate,
            X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a client that sends no certificate, or one with no policy errors. Any other
            // error, such as a name mismatch or a broken chain, rejects the connection.
            return sslPolicyErrors == SslPolicyErrors.None
                || sslPolicyErrors == SslPolicyErrors.RemoteCertificateNotAvailable;
        }
    }
}
