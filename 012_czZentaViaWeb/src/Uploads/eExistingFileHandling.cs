/*
 * Choices for saving over an existing file, with ThrowError as the zero default.
 */
namespace cz.ZentaVia.Web.Uploads
{
  public enum eExistingFileHandling
  {
    ThrowError,
    Overwrite,
    SaveInSequence
  }
}
