/*
 * Saves an upload by copying the posted stream into a file in chunks. The buffer defaults to 4096
 * bytes and must be between 1024 and 4194304 bytes. SaveFileInternal creates or truncates the
 * target, opened with no sharing, and writes each chunk until Read returns 0.
 */
using System;
using System.IO;
using System.Web;

namespace cz.ZentaVia.Web.Uploads {
	public class RawFileUploader : FileUploaderBase {
		private int _bufferSize;

		public RawFileUploader(HttpPostedFile httpFile)
		: this(httpFile, 4096) {
		}

		public RawFileUploader(HttpPostedFile httpFile, int bufferSize)
		: base(httpFile) {
			if (bufferSize < 1024) throw new ArgumentOutOfRangeException("bufferSize", bufferSize, "Minimum value is 1024");
			if (bufferSize > 4194304) throw new ArgumentOutOfRangeException("bufferSize", bufferSize, "Maximum value value is 4194304");

			this._bufferSize = bufferSize;
		}

		protected override void SaveFileInternal(string fileName, string originalFileName) {
			byte[] buffer = new byte[this._bufferSize];
			int read;

			using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None)) {
				// Copying starts at the stream's current position; the stream is not rewound
				// first.
				while ((read = this.InputStream.Read(buffer, 0, buffer.Length)) > 0) {
					fileStream.Write(buffer, 0, read);
				}
			}
		}
	}
}
