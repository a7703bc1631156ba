/*
 * Shared base for upload savers that wrap an HttpPostedFile. SaveAs checks the target's extension
 * with FileUploadValidator.IsSystemSafeExtension and deals with an existing file according to
 * eExistingFileHandling. It then passes the final path and the client file name to the subclass's
 * SaveFileInternal and returns the path actually used.
 */
using System;
using System.IO;
using System.Web;

namespace cz.ZentaVia.Web.Uploads {
	public abstract class FileUploaderBase : IFileUploader {
		protected HttpPostedFile _file;
		
		public FileUploaderBase(HttpPostedFile httpFile) {
			if (httpFile == null) throw new ArgumentNullException();
			this._file = httpFile;
		}

		public string FileName {
			get { return _file.FileName; }
		}


		public Stream InputStream {
			get { return _file.InputStream; }
		}

		public string SaveAs(string fileName, eExistingFileHandling handling) {
      if (!FileUploadValidator.IsSystemSafeExtension(fileName)) throw new ArgumentException("Invalid file name: " + fileName);

			string newFileName = fileName;

			// ThrowError throws, Overwrite deletes the old file first, and SaveInSequence picks a
			// new numbered name. Any other value throws NotImplementedException.
			if (File.Exists(fileName)) {
        switch (handling) {
          case eExistingFileHandling.ThrowError:
            throw new IOException("File exists already");

          case eExistingFileHandling.Overwrite:
            File.Delete(fileName);
            break;

          case eExistingFileHandling.SaveInSequence:
						newFileName = GetNewFileName(newFileName, 50);
            break;

          default:
            throw new NotImplementedException("ExistingFileHandling: " + handling.ToString());
        }
      }

			SaveFileInternal(newFileName, this.FileName);
			return newFileName;
		}

		protected abstract void SaveFileInternal(string fileName, string originalFileName);

		private string GetNewFileName(string fileName, int maxIteration) {
			string dir = Path.GetDirectoryName(fileName);
			string fname = Path.GetFileNameWithoutExtension(fileName);
			string ext = Path.GetExtension(fileName);

      for (int i = 1; i <= maxIteration; i++) {
        string name = Path.Combine(dir ?? string.Empty, fname + "-" + i.ToString() + ext);
        if (!File.Exists(name)) return name;
      }

      throw new ApplicationException("Unable to generate new file name in sequence, maxIteration reached, fileName: " + fileName);
    } 
	}
}
