/*
 * Uploader for posted image files that reuses FileUploaderBase construction but refuses the base
 * save step.
 */
using System;
using cz.ZentaVia.Web.Uploads;
using System.Web;
using System.Diagnostics.CodeAnalysis;

namespace cz.ZentaVia.Components.Graphics
{
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class ImageFactoryUploader : FileUploaderBase
	{
		#region constructors

		/// <summary>
		/// Creates posted file instance
		/// </summary>
		/// <param name="httpFile">HttpFile from posted data</param>
		public ImageFactoryUploader(HttpPostedFile httpFile) : base(httpFile) { }

		#endregion

		#region save

		protected override void SaveFileInternal(string fileName, string originalFileName)
		{
			// Any save request routed here throws; according to the message, images are written
			// through Bitmap.Save instead.
			throw new NotImplementedException("Image factory is saving data via Bitmap.Save");
		}

		#endregion
	}
}
