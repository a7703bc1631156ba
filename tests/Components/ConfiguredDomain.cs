using System;
using System.IO;
using System.Reflection;
using System.Web;

namespace Backend.Tests.Components
{
    /// <summary>
    /// Runs a static method in a new AppDomain that reads the given configuration file, for the
    /// classes that load their configuration section once per AppDomain; and posted files.
    /// </summary>
    internal static class ConfiguredDomain
    {
        public static object Run(string configFile, object argument, CrossAppDomainDelegate callback)
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = configFile;
            AppDomain domain = AppDomain.CreateDomain("configured", null, setup);
            try
            {
                domain.SetData("argument", argument);
                domain.DoCallBack(callback);
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// A posted file as the web host hands it over (Mono's System.Web constructor)
        /// </summary>
        public static HttpPostedFile PostedFile(string fileName, byte[] content)
        {
            return (HttpPostedFile)Activator.CreateInstance(typeof(HttpPostedFile), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { fileName, "application/octet-stream", new MemoryStream(content), 0L, (long)content.Length }, null);
        }

        public static object Argument
        {
            get { return AppDomain.CurrentDomain.GetData("argument"); }
        }

        public static object Result
        {
            set { AppDomain.CurrentDomain.SetData("result", value); }
        }
    }
}
