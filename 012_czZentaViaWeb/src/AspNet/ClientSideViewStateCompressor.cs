using System;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.Util;

#pragma warning disable 1591

namespace cz.ZentaVia.Web.AspNet
{
    /// <summary>
    /// Provider for client state and received viewstate
    /// </summary>
    public static class ClientSideViewStateCompressor
    {
        /// <summary>
        /// Flag for enabling\disabling of the client side viewstate provider
        /// </summary>
        private static bool _enabled;
        /// <summary>
        /// Current MAC key used for validation and generation
        /// </summary>
        private static byte[] _macKey;
        /// <summary>
        /// Indicates whether the provider has been configured
        /// </summary>
        private static bool _configured;

        /// <summary>
        /// Configures the viewstate wrapper with global settings
        /// </summary>
        /// <param name="enabled">Enables or disables the provider</param>
        public static void Configure(bool enabled)
        {
            Configure(enabled, null);
        }

        /// <summary>
        /// Configures the viewstate wrapper with global settings
        /// </summary>
        /// <param name="enabled">Enables or disables the provider</param>
        /// <param name="MACKey">Initial MAC key, if null or empty, a cryptographically generated one is used</param>
        public static void Configure(bool enabled, byte[] MACKey)
        {
            // Without an explicit key a random one is generated for each application start. State
            // posted before a restart then fails validation.
            _enabled = enabled;
            _macKey = MACKey;

            if (_macKey == null || _macKey.Length == 0)
                GenerateMACKey();

            _configured = true;
        }

        /// <summary>
        /// Gets the information weather the provider is enabled
        /// </summary>
        public static bool Enabled(Page p)
        {
            EnsureConfigured();
            return _enabled;
        }

        /// <summary>
        /// Ensures the provider has been configured before the functionality usage
        /// </summary>
        private static void EnsureConfigured()
        {
            if (!_configured)
                throw new InvalidOperationException("Provider hasn't been configured yet, call Configure first");
        }

        /// <summary>
        /// Stores the page state viewstate into appropriate storage
        /// </summary>
        /// <param name="p">Current page instance</param>
        /// <param name="viewState">Viewstate to save</param>
        public static void Save(Page p, Object viewState)
        {
            if (!p.EnableViewState)
                return; //vs disabled on page level

            EnsureConfigured();

            var compressed = ViewStateCompressor.Compress(viewState, _macKey);
            
            // The whole compressed state goes to the client as base64 in a separate hidden field.
            p.ClientScript.RegisterHiddenField("__VIEWSTATE_DATA", Convert.ToBase64String(compressed));
        }

        /// <summary>
        /// Loads the required viewstate from corresponding container
        /// </summary>
        /// <param name="p">Current page instance</param>
        /// <returns>Loaded viewstate, if possible</returns>
        public static Object Load(Page p)
        {
            if (!p.EnableViewState)
                return null; //vs disabled on page level

            EnsureConfigured();

            var data = HttpContext.Current.Request.Form["__VIEWSTATE_DATA"];
            if (String.IsNullOrEmpty(data))
                return null;

            int startIndex = -1;

            //this block discovers the dangerous request data
            if (!RequestValidator.Current.InvokeIsValidRequestString(
                HttpContext.Current,
                data,
                RequestValidationSource.Form,
                "__VIEWSTATE_DATA",
                out startIndex))
            {
                throw new HttpRequestValidationException("Invalid viewstate data");
            }

            try
            {
                return ViewStateCompressor.Decompress(Convert.FromBase64String(data), _macKey);
            }
            catch (ViewStateException)
            {
                // MAC validation failures are rethrown unchanged, and all other failures are
                // wrapped.
                throw;
            }
            catch (Exception e)
            {
                throw new ApplicationException("Unable to parse client ViewState", e);
            }
        }

        /// <summary>
        /// Generates the new MAC key
        /// </summary>
        private static void GenerateMACKey()
        {
            try
            {
                using (var rij = new RijndaelManaged())
                {
                    // 256 bits gives a 32-byte key for the viewstate MAC.
                    rij.KeySize = 256;
                    rij.GenerateKey();

                    _macKey = rij.Key;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Unable to generate new ViewStateMACKey", e);
            }
        }
    }
}
