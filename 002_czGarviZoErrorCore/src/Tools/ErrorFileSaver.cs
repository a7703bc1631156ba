/*
 * Writes one error report to disk, either binary-serialized or as formatted text, without
 * overwriting earlier files. The path is built from a format string filled with report fields, and
 * an app-relative result is mapped into the application folder. The first free numbered file name
 * is then used.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using cz.GarviZo.Error.Core.Contexts;

namespace cz.GarviZo.Error.Core.Tools
{
    public static class ErrorFileSaver
    {
        /// <summary>
        /// Maps an app-relative path ("~/logs/a.txt") into the application's folder (the web
        /// application's, else the base directory); any other path is returned as it is.
        /// </summary>
        internal static string MapAppRelativePath(string path)
        {
            string[] parts = path.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
            // Only a leading segment of exactly ~ counts, so ~logs/a.txt is returned unchanged.
            if (parts[0] != "~")
                return path;
            string appFolder = string.IsNullOrEmpty(HttpRuntime.AppDomainAppVirtualPath) ? AppDomain.CurrentDomain.BaseDirectory : HttpRuntime.AppDomainAppPath;
            return Path.Combine(appFolder, string.Join(Path.DirectorySeparatorChar.ToString(), parts.Skip(1).ToArray()));
        }

        /// <summary>
        /// Returns silently when the report has no context.
        /// </summary>
        public static void SaveError(ErrorBag errorBag, eErrorFormat printFormat, string pathRoot, string pathFormat)
        {            
            // The root is joined before formatting, so braces in pathRoot also act as
            // placeholders; a rooted pathFormat makes Path.Combine ignore pathRoot.
            pathFormat = Path.Combine(pathRoot ?? string.Empty, pathFormat);
            StringBuilder sb = new StringBuilder();

            if (errorBag == null || errorBag.Detail == null || errorBag.Detail.Context == null)
                return;

            IDataContext dc = errorBag.Detail.Context;
                        
            // parsing format do full path path
            string filePath = MapAppRelativePath(string.Format(pathFormat, errorBag.ProductType, errorBag.IDClusterNode, errorBag.AppType, errorBag.Detail.IDClusterClientApp, errorBag.Created, Guid.NewGuid()));
            // The path was filled with {0} ProductType, {1} IDClusterNode, {2} AppType, {3}
            // IDClusterClientApp, {4} Created and {5} a fresh Guid.
            string dirPath = Path.GetDirectoryName(filePath);
            
            // create directory tree
            Directory.CreateDirectory(dirPath);


            var temp = Path.Combine(dirPath, Path.GetFileNameWithoutExtension(filePath));
            // Tries name_0 to name_9 before the extension, adding .errorbinary after it for binary
            // output: C:\err\e.txt gives C:\err\e_0.txt.errorbinary. The first name not on disk is
            // written; if all ten exist, nothing is written and no error is raised.
            for (int i = 0; i < 10; i++)
            {
                var finalPath = temp + "_" + i + Path.GetExtension(filePath);
                if (printFormat == eErrorFormat.Binary)
                    finalPath += ".errorbinary";

                if (!File.Exists(finalPath))
                { 
                    switch (printFormat)
                    {
                        case eErrorFormat.Binary:
                            {
                                using (FileStream fs = File.Open(finalPath, FileMode.Create))
                                {
                                    BinaryFormatter binaryFmt = new BinaryFormatter();
                                    binaryFmt.Serialize(fs, errorBag);
                                }
                                break;
                            }
                        case eErrorFormat.PlainText:
                            {
                                ExceptionFormatter.FormatExceptionText(sb, errorBag);
                                ExceptionFormatter.FormatContext(sb, dc.GetDataContextUI(), ExceptionFormatter.FormatSectionText);

                                File.WriteAllText(finalPath, sb.ToString());
                                break;
                            }

                        default:
                            {
                                // Any other format throws, which FileSystemConnector turns into
                                // HardError.
                                throw new NotImplementedException("Error format: " + printFormat.ToString());
                            }
                    }
                    break;
                }
            }            
        }
    }
}
