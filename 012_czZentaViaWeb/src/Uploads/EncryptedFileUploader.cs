/*
 * Saves an uploaded file encrypted with a password. SaveFileInternal builds a header holding the
 * original file name without its client path and the stream length. It then passes the header, the
 * upload stream, the password and 50000 to FileEncryptionProvider.WriteFile.
 */
using System;
using System.IO;
using System.Web;
using cz.ZentaVia.Core.Cryptography;

namespace cz.ZentaVia.Web.Uploads {
	public class EncryptedFileUploader : FileUploaderBase {
		private string _password;

		public EncryptedFileUploader(HttpPostedFile httpFile, string password)
			: base(httpFile)
		{
			// A null or empty password is rejected at construction.
			if (String.IsNullOrEmpty(password)) throw new ArgumentException("Password is missing");
			this._password = password;
		}

		protected override void SaveFileInternal(string fileName, string originalFileName) {
			EncryptedFileHeader fileInfo = new EncryptedFileHeader();
			fileInfo.FileName = Path.GetFileName(originalFileName);
			fileInfo.FileSize = this._file.InputStream.Length;

			FileEncryptionProvider.WriteFile(fileName, fileInfo, this._file.InputStream, this._password, 50000);
		}
	}
}
