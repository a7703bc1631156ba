/*
 * Upload check results with fixed codes: Ok is 0 and each other value names the failing part.
 */
namespace cz.ZentaVia.Web.Uploads
{
  public enum eFileUploadViloation
  {
    Ok = 0,
    FileMissing = 1,
    FileSize = 2,
    FileType = 3,
    FileName = 4
  };
}
