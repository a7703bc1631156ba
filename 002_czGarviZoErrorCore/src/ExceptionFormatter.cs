/*
 * Builds the text of an error report from an ErrorBag. FormatError first writes the header and
 * exception list through FormatExceptionText, then each context section through FormatContext with
 * FormatSectionText, and finally wraps everything as HTML unless plain text was asked for.
 * FormatContext takes the section writer as a delegate, so callers can plug in another section
 * layout.
 */
using System;
using System.IO.Compression;
using System.Text;
using System.Web;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.Tools;

namespace cz.GarviZo.Error.Core
{
    /// <summary>
    /// Turns an ErrorBag into the text of a report: the exception chain, then the context sections.
    /// </summary>
    public static class ExceptionFormatter
    {
        /// <summary>
        /// The whole report as plain text, or as HTML when the format is not PlainText (null gives HTML).
        /// </summary>
        public static string FormatError(ErrorBag errorBag, eErrorFormat? format)
        {
            var sb = new StringBuilder();
            FormatExceptionText(sb, errorBag);
            // Context sections are added only when the bag has a Detail that carries a Context.
            if (errorBag.Detail?.Context != null)
                FormatContext(sb, errorBag.Detail.Context.GetDataContextUI(), FormatSectionText);

            if (format == eErrorFormat.PlainText)
                return sb.ToString();

            // Encoding keeps markup inside messages or stack traces as visible text within the pre
            // block.
            return "<html><body><pre>" + HttpUtility.HtmlEncode(sb.ToString()) + "</pre></body></html>";
        }

        public static void FormatExceptionText(StringBuilder sb, ErrorBag errorBag)
        {
            // The hash is written as Base32 without padding or compression. A null hash makes
            // Encode return null, which prints as empty.
            sb.AppendFormat("Error hash: {0}\n", Base32.Encode(errorBag.ErrorHash, false, CompressionLevel.NoCompression));
            sb.AppendFormat("Created: {0:yyyy-MM-dd HH:mm:ss zzz}\n", errorBag.Created);
            sb.AppendFormat("Application: {0} (type {1}, product {2})\n", errorBag.AppName, errorBag.AppType, errorBag.ProductType);
            // Without a Detail, the client app value is null and prints as empty.
            sb.AppendFormat("Cluster node: {0}, client app: {1}\n", errorBag.IDClusterNode, errorBag.Detail?.IDClusterClientApp);
            sb.AppendFormat("Module: {0}\n", errorBag.Module);
            sb.AppendFormat("Function: {0}\n", errorBag.Function);
            if (errorBag.LaterSent)
                sb.Append("Sent later\n");

            // The header lines are still written when there is no exception data.
            if (errorBag.ErrorData == null)
                return;

            foreach (var data in errorBag.ErrorData)
            {
                sb.AppendFormat("\nException: {0}\n", data.ExceptionType);
                sb.AppendFormat("Message: {0}\n", data.ExceptionMessage);
                if (data.Data != null)
                {
                    foreach (var item in data.Data)
                        sb.AppendFormat("Data {0}: {1}\n", item.Key, item.Value);
                }
                sb.AppendFormat("Stack trace:\n{0}\n", data.StackTrace);
            }
        }

        public static void FormatContext(StringBuilder sb, ErrorContextBagUI[] sections, Action<StringBuilder, ErrorContextBagUI> formatSection)
        {
            // A null array adds no sections, and the report stays as it was.
            if (sections == null)
                return;

            foreach (var section in sections)
                formatSection(sb, section);
        }

        public static void FormatSectionText(StringBuilder sb, ErrorContextBagUI section)
        {
            sb.AppendFormat("\n{0}:\n", section.FragmentType);
            if (section.Data == null)
                return;

            foreach (var item in section.Data)
                sb.AppendFormat("  {0}: {1}\n", item.Key, item.Value);
        }
    }
}
