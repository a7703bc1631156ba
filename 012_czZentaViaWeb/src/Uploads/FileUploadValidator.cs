/*
 * Checks uploaded files against size, name and extension rules. The list overload returns null
 * when every file passes, or an error naming the first file that fails. The single-file overload
 * returns a violation code, checked in order: missing file, size, file name, extension.
 * IsSystemSafeExtension is a separate check that FileUploaderBase.SaveAs runs on the target path
 * before writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace cz.ZentaVia.Web.Uploads {
  public static class FileUploadValidator {
    /// <summary>
    /// Both path separators are in this list, so an accepted name cannot contain a directory part.
    /// </summary>
    private static readonly char[] _fileNameInvalidChars = { '\\', '/', ':', '|', '>', '<', '~', '\b', '\t', '\n', '\r', '"', '\'', '?', '*' };
    private static readonly string[] _systemExtensions = { ".dll", ".obj", ".exe", ".com", ".bat", ".ps1", ".config", ".aspx", ".ashx", ".htm", ".html", ".cs", ".vb", ".js", ".css", ".compiled", ".refresh" };

    public static FileUploadValidationError Validate(IEnumerable<IFileUploader> fups, string[] allowedExtensions, long maxSize)
    {
      // A null or empty list gives FileMissing with no file name. Count() enumerates the sequence
      // once before the loop enumerates it again.
      if(fups == null || fups.Count() <= 0)
      {
        return new FileUploadValidationError()
        {
          Error = eFileUploadViloation.FileMissing,
          FileName = null
        };
      }

      foreach(IFileUploader fup in fups)
      {
        eFileUploadViloation cfs = FileUploadValidator.Validate(fup, allowedExtensions, maxSize);
        if(cfs != eFileUploadViloation.Ok) 
        {
          return new FileUploadValidationError()
          {
            Error = cfs,
            FileName = fup.FileName
          };
        }
      }

      return null;
    }

    public static eFileUploadViloation Validate(IFileUploader fup, string[] allowedExtensions, long maxSize) {
      if (allowedExtensions == null || allowedExtensions.Length == 0)
        throw new ArgumentException("Missing allowedExtension definition");

			if (fup == null || fup.InputStream == null)
				return eFileUploadViloation.FileMissing;

			// maxSize is compared with the stream length in bytes; a file of exactly maxSize
			// passes.
			if (fup.InputStream.Length > maxSize)
				return eFileUploadViloation.FileSize;

			if (!ValidateFileName(fup.FileName))
				return eFileUploadViloation.FileName;

			string ext = Path.GetExtension(fup.FileName);
      // The first allowed entry decides the format. If it starts with ".", the extension is
      // compared with its dot; otherwise the dot is removed. For example, with {"jpg"},
      // "photo.JPG" gives "JPG", which matches ignoring case.
      if (allowedExtensions[0][0] != '.')
        ext = ext.TrimStart('.');

			// A name with no extension fails as FileType.
			if (String.IsNullOrWhiteSpace(ext))
				return eFileUploadViloation.FileType;

			bool extAllowed = allowedExtensions.Any(it => String.Equals(it, ext, StringComparison.OrdinalIgnoreCase));

			if (!extAllowed)
				return eFileUploadViloation.FileType;

			return eFileUploadViloation.Ok;
		}

		public static bool ValidateFileName(string fileName) {
			if (String.IsNullOrWhiteSpace(fileName)) return false;
			// Names over 200 characters fail, and so do names made only of dots, such as "." or
			// "..".
			if (fileName.Length > 200) return false;
			if (fileName.IndexOfAny(_fileNameInvalidChars) >= 0) return false;
			if (fileName.All(c => c == '.')) return false;
			return true;
		}

    /// <summary>
    /// Returns false when the name has no extension or its extension is in _systemExtensions,
    /// compared ignoring case. For example, "a.pdf" gives true, "page.ASPX" gives false and
    /// "readme" gives false.
    /// </summary>
    public static bool IsSystemSafeExtension(string fileName) {
      string ext = Path.GetExtension(fileName);
      if (String.IsNullOrEmpty(ext)) return false;
      bool dangerousExt = _systemExtensions.Any(it => String.Equals(it, ext, StringComparison.OrdinalIgnoreCase));
      if (dangerousExt) return false;
      return true;
    }
	}

  public class FileUploadValidationError {
    public eFileUploadViloation Error { get; set; }
    
    public string FileName { get; set; }
  }
}
