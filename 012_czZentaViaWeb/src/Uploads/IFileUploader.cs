/*
 * Contract for an uploaded file: its name, its content stream, and saving it with an existing-file
 * policy.
 */
using System.IO;
namespace cz.ZentaVia.Web.Uploads
{
  #region Kontrakty

  public interface IFileUploader
  {
    string FileName { get; }
    Stream InputStream { get; }
    string SaveAs(string fileName, eExistingFileHandling handling);
  }
  #endregion
}
