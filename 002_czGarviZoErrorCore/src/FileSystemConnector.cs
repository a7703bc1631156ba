/*
 * Connector that writes each error report to a file through ErrorFileSaver, using the configured
 * format, root and path format; it does not offer resending.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.Interfaces;
using cz.GarviZo.Error.Core.Tools;
using System;
using cz.ZentaVia.Core;
using System.Web;

namespace cz.GarviZo.Error.Core
{
    public class FileSystemConnector : IConnector
    {
        public bool SupportResend { get { return false; } }

        public eErrorFormat PrintFormat { get; set; }

        public string PathFormat { get; set; }

        public string PathRoot { get; set; }

        public FileSystemConnector()
        {
        }

        public eSaveResponse Save(ErrorBag errorBag)
        {            
            try
            {   
                ErrorFileSaver.SaveError(errorBag, PrintFormat, PathRoot, PathFormat);
                
                return eSaveResponse.Success;
            }
            catch (Exception)
            {                
                // Any exception, such as an unsupported PrintFormat or an I/O failure, becomes
                // HardError; a report without context is skipped by the saver yet still returns
                // Success.
                return eSaveResponse.HardError;
            }
        }
    }
}
