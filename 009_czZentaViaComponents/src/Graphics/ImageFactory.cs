using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Web;
using cz.ZentaVia.Web.Uploads;

namespace cz.ZentaVia.Components.Graphics
{
	/// <summary>
	/// Functional class
	/// </summary>
	public static class ImageFactory
	{
		#region init

		/// <summary>
		/// Loaded once by the static constructor; every public member reads it without a null
		/// check, so a missing section makes the first use of the class throw a
		/// TypeInitializationException.
		/// </summary>
		private static ImageFactoryConfigSection config = null;
		/// <summary>
		/// The order is fixed: SaveBitmap indexes _codecInfo with (int)targetFormat - 1 and uses
		/// index 2 for JPG, so this must stay GIF, PNG, JPEG in line with eImageFormat.
		/// </summary>
		private static string[] _codecMimeTypes = { "image/gif", "image/png", "image/jpeg" };
		private static ImageCodecInfo[] _codecInfo = new ImageCodecInfo[_codecMimeTypes.Length];

		/// <summary>
		/// Resolves one encoder per MIME type up front, so a missing GDI+ encoder fails type
		/// initialization rather than a later save.
		/// </summary>
		static ImageFactory()
		{
			// init conf
			config = (ImageFactoryConfigSection)ConfigurationManager.GetSection(ImageFactoryConfigSection.ConfigSectionName);
			if (config == null)
			{
				throw new ConfigurationErrorsException("ImageFactory configuration not found, section: " + ImageFactoryConfigSection.ConfigSectionName);
			}

			// init codec info
			List<int> indexes = new List<int>(_codecMimeTypes.Length);
			// Holds the indexes still unmatched; an index is removed once its encoder is found,
			// and the scan stops early when none remain.
			for (int i = 0; i < _codecMimeTypes.Length; i++) indexes.Add(i);

			foreach (ImageCodecInfo codecInfo in ImageCodecInfo.GetImageEncoders())
			{
				for (int i = 0; i < indexes.Count; i++)
				{
					int mimeTypeIndex = indexes[i];
					if (_codecMimeTypes[mimeTypeIndex] == codecInfo.MimeType)
					{
						_codecInfo[mimeTypeIndex] = codecInfo;
						// Removing inside the loop is safe only because the break follows at once.
						indexes.RemoveAt(i);
						break;
					}
				}
				if (indexes.Count <= 0) break;
			}

			// Lists every unmatched MIME type in one message, for example "image/gif, image/png"
			// when both are missing.
			if (indexes.Count > 0)
			{
				string msg = "Unable to find CodecInfo for following mime type: " + _codecMimeTypes[indexes[0]];
				if (indexes.Count > 1)
				{
					for (int i = 1; i < indexes.Count; i++)
					{
						msg += ", " + _codecMimeTypes[indexes[i]];
					}
				}
				throw new ImageFactoryException(msg);
			}
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets string with supported image types
		/// </summary>
		public static string SupportedTypes
		{
			get { return config.SupportedTypes; }
		}

		/// <summary>
		/// Gets max image size
		/// </summary>
		public static long MaxImageSize
		{
			get { return config.MaxImageSize; }
		}

		#endregion

		#region getMethods

		/// <summary>
		/// Gets relative path to image file
		/// </summary>
		/// <param name="idGroup">Identifies group of images</param>
		/// <param name="imgFileName">File name</param>
		public static string getImageRelativePath(int idGroup, string imgFileName)
		{
			return TryGetGroup(idGroup).getImageRelativePath(imgFileName);
		}

		/// <summary>
		/// Gets absolute path to image file
		/// </summary>
		/// <param name="idGroup">Identifies group of images</param>
		/// <param name="imgFileName">File name</param>
		public static string getImageLocalPath(int idGroup, string imgFileName)
		{
			return TryGetGroup(idGroup).getImageLocalPath(imgFileName);
		}

		/// <summary>
		/// Gets name of image group by id
		/// </summary>
		/// <param name="idGroup">Identifies group of images</param>
		public static string getGroupName(int idGroup)
		{
			return TryGetGroup(idGroup).Name;
		}

		/// <summary>
		/// Get's types of defined images for particular group
		/// </summary>
		public static eImageType[] getGroupImageTypes(int idGroup)
		{
			return TryGetGroup(idGroup).DefinedImageTypes;
		}

		/// <summary>
		/// Gets max size for image type
		/// </summary>
		public static Size getMaxSizeForImg(int idGroup, eImageType imageType)
		{
			return TryGetGroup(idGroup).TryGetType(imageType).MaxSize;
		}

		/// <summary>
		/// Gets all defined image ids
		/// </summary>
		/// <returns>Key: IDGroup, Value: Name</returns>
		public static KeyValuePair<int, string>[] getDefinedGroups()
		{
			KeyValuePair<int, string>[] retArr = new KeyValuePair<int, string>[config.Groups.Count];
			for (int i = 0; i < retArr.Length; i++)
			{
				retArr[i] = new KeyValuePair<int, string>(config.Groups[i].ID, config.Groups[i].Name);
			}
			return retArr;
		}

		#endregion

		#region save and delete

		/// <summary>
		/// Saves uploaded image as one image type of group
		/// </summary>
		/// <param name="idGroup">Identifies group of images</param>
		/// <param name="imgType">Image type</param>
		/// <param name="id0">Identifier used in file pattern</param>
		/// <param name="fup">Uploaded file</param>
		/// <param name="optionalFileNamePart">Optional part of file name used in file pattern</param>
		/// <returns>Saved image data</returns>
		public static sSavedImageData SaveBitmap(int idGroup, eImageType imgType, int id0, ImageFactoryUploader fup, string optionalFileNamePart)
		{
			ImageFactoryGroupElement group = TryGetGroup(idGroup);
			ImageFactoryTypeElement el = group.TryGetType(imgType);
			return SaveBitmap(group, new ImageFactoryTypeElement[] { el }, id0, fup, optionalFileNamePart)[0];
		}

		/// <summary>
		/// Saves uploaded image as all image types of group
		/// </summary>
		/// <param name="idGroup">Identifies group of images</param>
		/// <param name="id0">Identifier used in file pattern</param>
		/// <param name="fup">Uploaded file</param>
		/// <param name="optionalFileNamePart">Optional part of file name used in file pattern</param>
		/// <returns>Saved images data</returns>
		public static sSavedImageData[] SaveBitmap(int idGroup, int id0, ImageFactoryUploader fup, string optionalFileNamePart)
		{
			ImageFactoryGroupElement group = TryGetGroup(idGroup);
			return SaveBitmap(group, group.DefinedTypes, id0, fup, optionalFileNamePart);
		}

		/// <summary>
		/// Deletes image file of group
		/// </summary>
		/// <param name="idGroup">Identifies group of images</param>
		/// <param name="id0">Identifier passed to handlers</param>
		/// <param name="fileName">File name</param>
		/// <returns>Deleted images data</returns>
		public static sDeletedImageData[] DeleteBitmaps(int idGroup, int id0, string fileName)
		{
			return DeleteBitmaps(TryGetGroup(idGroup), id0, new string[] { fileName });
		}

		/// <summary>
		/// Deletes image files of group
		/// </summary>
		/// <param name="idGroup">Identifies group of images</param>
		/// <param name="id0">Identifier passed to handlers</param>
		/// <param name="fileNames">File names</param>
		/// <returns>Deleted images data</returns>
		public static sDeletedImageData[] DeleteBitmaps(int idGroup, int id0, params string[] fileNames)
		{
			return DeleteBitmaps(TryGetGroup(idGroup), id0, fileNames);
		}

		#endregion

		#region private methods

		/// <summary>
		/// Tries to get group from group <see cref="config"/> from provided key
		/// </summary>
		/// <param name="idGroup">ID group</param>
		/// <returns>Found group element</returns>
		private static ImageFactoryGroupElement TryGetGroup(int idGroup)
		{
			// A missing or empty group collection gives the same not-found error as an unknown id.
			if (config.Groups == null || config.Groups.Count <= 0)
			{
				throw new ImageFactoryGroupNotFoundException(idGroup);
			}
			ImageFactoryGroupElement el = null;
			for (int i = 0; i < config.Groups.Count; i++)
			{
				if (config.Groups[i].ID == idGroup)
				{
					el = config.Groups[i];
					break;
				}
			}
			if (el == null) throw new ImageFactoryGroupNotFoundException(idGroup);
			return el;
		}

		/// <summary>
		/// Resize bitmap if bitmap size exceeds max size
		/// </summary>
		/// <param name="imgType">Image type</param>
		/// <param name="original">Original bitmap</param>
		public static Bitmap ResizeBitmapIfNeeded(int idGroup, eImageType imgType, Bitmap original)
		{
			ImageFactoryTypeElement t = TryGetGroup(idGroup).TryGetType(imgType);
			return ResizeBitmapIfNeeded(t.MaxSize, t.Resize, original);
		}

		/// <summary>
		/// Resize bitmap if bitmap size exceeds max size
		/// </summary>
		/// <param name="group">Group</param>
		/// <param name="imgType">Image type</param>
		/// <param name="original">Original bitmap</param>
		private static Bitmap ResizeBitmapIfNeeded(ImageFactoryGroupElement g, eImageType imgType, Bitmap original)
		{
			ImageFactoryTypeElement t = g.TryGetType(imgType);
			return ResizeBitmapIfNeeded(t.MaxSize, t.Resize, original);
		}

		/// <summary>
		/// Resize bitmap if bitmap size exceeds max size
		/// </summary>
		/// <param name="boundary">Max size of bitmap</param>
		/// <param name="original">Original bitmap</param>
		private static Bitmap ResizeBitmapIfNeeded(Size boundary, eResizeMode resizeMode, Bitmap original)
		{
			// An empty boundary (0x0) or mode None always hands back the same instance, so callers
			// compare references to decide whether to dispose.
			if (boundary.IsEmpty || resizeMode == eResizeMode.None)
			{
				return original;
			}

			delImageResize resizeMethod;
			bool canExpand = false;
			switch (resizeMode)
			{
				case eResizeMode.Crop:
					resizeMethod = new delImageResize(ImageCrop);
					canExpand = false;
					break;

				case eResizeMode.Shrink:
					resizeMethod = new delImageResize(ImageShrinkExpand);
					canExpand = false;
					break;

				case eResizeMode.ExpandCrop:
					resizeMethod = new delImageResize(ImageCrop);
					canExpand = true;
					break;

				case eResizeMode.ExpandShrink:
					resizeMethod = new delImageResize(ImageShrinkExpand);
					canExpand = true;
					break;

				default:
					throw new NotImplementedException("ResizeMode: " + resizeMode.ToString());
			}

			// The result may be the very instance passed in; only a different instance is a new
			// bitmap owned by the caller.
			return resizeMethod(original, boundary, canExpand);
		}

		/// <summary>
		/// Handles image shrinking and expanding: result bitmap has dimensions which fit into bounds
		/// </summary>
		/// <param name="source">Source bitmap</param>
		/// <param name="bounds">Maximal bitmap size</param>
		/// <param name="canExpand">Enables image expand to maximum bounds</param>
		/// <returns>Source bitmap or shrinked bitmap which fits within bounds</returns>
		private static Bitmap ImageShrinkExpand(Bitmap source, Size bounds, bool canExpand)
		{
			// Without canExpand an image already inside the bounds is kept; with it, a smaller
			// image is scaled up until one side meets the bound.
			if (!canExpand && source.Width <= bounds.Width && source.Height <= bounds.Height)
			{
				return source;
			}

			// fit image within resize bounds
			double fit = Math.Min((double)bounds.Width / source.Width, (double)bounds.Height / source.Height);
			if (fit == 1.0d) return source;
			// The cast truncates, so a side can come out one pixel short of the bound, and a very
			// thin image can reach 0 pixels, which the Bitmap constructor rejects.
			Size imgSize = new Size((int)(source.Width * fit), (int)(source.Height * fit));
			try
			{
				return new Bitmap(source, imgSize);
			}
			catch (Exception ex)
			{
				throw new ImageFactoryException("Unable to resize bitmap to new dimensions: " + imgSize.ToString(), ex);
			}
		}

		/// <summary>
		/// Handles image cropping: result bitmap is cropped to bounds
		/// </summary>
		/// <param name="source">Source bitmap</param>
		/// <param name="bounds">Maximal bitmap size</param>
		/// <param name="canExpand">Enables image expand to maximum bounds</param>
		/// <returns>Source bitmap or cropped bitmap which fits within bounds</returns>
		private static Bitmap ImageCrop(Bitmap source, Size bounds, bool canExpand)
		{
			// An image that fits on both sides is never cropped; with canExpand it is scaled up to
			// fit instead of being left small.
			if (source.Width <= bounds.Width && source.Height <= bounds.Height)
			{
				if (!canExpand) return source;
				return ImageShrinkExpand(source, bounds, true);
			}

			try
			{
				// Crops from the top-left corner to the bounds; a side that already fits keeps its
				// own length.
				return source.Clone(new Rectangle(0, 0, Math.Min(source.Width, bounds.Width), Math.Min(source.Height, bounds.Height)), source.PixelFormat);
			}
			catch (Exception ex)
			{
				throw new ImageFactoryException("Unable to crop bitmap to new dimensions: " + bounds.ToString(), ex);
			}
		}

		/// <summary>
		/// Gets target file name for image type from group file pattern
		/// </summary>
		/// <param name="group">Group</param>
		/// <param name="el">Image type</param>
		/// <param name="id0">Identifier used in file pattern</param>
		/// <param name="fileName">Uploaded file name</param>
		/// <param name="optionalFileNamePart">Optional part of file name used in file pattern</param>
		private static string getTargetFileName(ImageFactoryGroupElement group, ImageFactoryTypeElement el, int id0, string fileName, string optionalFileNamePart)
		{
			string ext;
			if (el.TargetFormat == eImageFormat.Original)
			{
				ext = Path.GetExtension(fileName);
			}
			else
			{
				// For example eImageFormat.PNG gives ".png".
				ext = "." + el.TargetFormat.ToString().ToLower();
			}
			// The pattern together with the suffix is a format string: {0} is id0, {1} the
			// optional part and {2} the current time, so a literal brace in either must be
			// doubled.
			return string.Format(group.FilePattern + el.Suffix + ext, id0, optionalFileNamePart, DateTime.Now);
		}

		/// <summary>
		/// Draws watermark of image type into bitmap
		/// </summary>
		/// <param name="el">Image type</param>
		/// <param name="bitmap">Target bitmap</param>
		/// <param name="createCopy">Draws watermark into copy of bitmap</param>
		/// <returns>Bitmap with watermark</returns>
		private static Bitmap ApplyWaterMark(ImageFactoryTypeElement el, Bitmap bitmap, bool createCopy)
		{
			// Returns the same instance when no watermark is set, so the caller's reference checks
			// still hold.
			if (el.Watermark == null) return bitmap;

			ImageFactoryWatermarkElement watermark = el.Watermark;
			string watermarkFile = watermark.LocalPath;
			Bitmap watermarkBitmap = null;
			try
			{
				if (createCopy)
				{
					// Copies first so that the shared original, still needed for the other image
					// types, is not drawn on.
					bitmap = new Bitmap(bitmap);
				}
				watermarkBitmap = new Bitmap(watermarkFile);
				// The watermark is fitted against the target bitmap's size, so it never needs more
				// room than the image.
				Bitmap resized = ResizeBitmapIfNeeded(bitmap.Size, watermark.Resize, watermarkBitmap);
				// Frees the loaded file bitmap only when resizing made a new one; the finally
				// block frees whichever one is left.
				if (resized != watermarkBitmap)
				{
					watermarkBitmap.Dispose();
					watermarkBitmap = resized;
				}

				using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bitmap))
				{
					int x, y;
					switch (watermark.Align)
					{
						case ContentAlignment.TopLeft:
							x = watermark.Offset.X;
							y = watermark.Offset.Y;
							break;

						case ContentAlignment.TopCenter:
							x = (bitmap.Width - watermarkBitmap.Width) / 2 + watermark.Offset.X;
							y = watermark.Offset.Y;
							break;

						case ContentAlignment.TopRight:
							// For right and bottom alignment the offset is measured inward from
							// that edge, not added.
							x = bitmap.Width - watermarkBitmap.Width - watermark.Offset.X;
							y = watermark.Offset.Y;
							break;

						case ContentAlignment.MiddleLeft:
							x = watermark.Offset.X;
							y = (bitmap.Height - watermarkBitmap.Height) / 2 + watermark.Offset.Y;
							break;

						case ContentAlignment.MiddleCenter:
							x = (bitmap.Width - watermarkBitmap.Width) / 2 + watermark.Offset.X;
							y = (bitmap.Height - watermarkBitmap.Height) / 2 + watermark.Offset.Y;
							break;

						case ContentAlignment.MiddleRight:
							x = bitmap.Width - watermarkBitmap.Width - watermark.Offset.X;
							y = (bitmap.Height - watermarkBitmap.Height) / 2 + watermark.Offset.Y;
							break;

						case ContentAlignment.BottomLeft:
							x = watermark.Offset.X;
							y = bitmap.Height - watermarkBitmap.Height - watermark.Offset.Y;
							break;

						case ContentAlignment.BottomCenter:
							x = (bitmap.Width - watermarkBitmap.Width) / 2 + watermark.Offset.X;
							y = bitmap.Height - watermarkBitmap.Height - watermark.Offset.Y;
							break;

						case ContentAlignment.BottomRight:
							x = bitmap.Width - watermarkBitmap.Width - watermark.Offset.X;
							y = bitmap.Height - watermarkBitmap.Height - watermark.Offset.Y;
							break;

						default:
							throw new NotImplementedException("Align: " + watermark.Align.ToString());
					}
					gr.DrawImage(watermarkBitmap, x, y, watermarkBitmap.Width, watermarkBitmap.Height);
					return bitmap;
				}
			}
			catch (Exception ex)
			{
				// Only a copy made here is disposed on failure; a bitmap passed in stays owned by
				// the caller.
				if (createCopy && bitmap != null)
				{
					bitmap.Dispose();
				}
				throw new ImageFactoryException(string.Format("Unable to add watermark to bitmap, imgType: {0}", el.ImageType), ex);
			}
			finally
			{
				if (watermarkBitmap != null)
				{
					watermarkBitmap.Dispose();
					watermarkBitmap = null;
				}
			}
		}

		/// <summary>
		/// Saves uploaded image as given image types
		/// </summary>
		/// <param name="group">Group</param>
		/// <param name="types">Image types</param>
		/// <param name="id0">Identifier used in file pattern</param>
		/// <param name="fup">Uploaded file</param>
		/// <param name="optionalFileNamePart">Optional part of file name used in file pattern</param>
		/// <returns>Saved images data</returns>
		private static sSavedImageData[] SaveBitmap(ImageFactoryGroupElement group, ImageFactoryTypeElement[] types, int id0, ImageFactoryUploader fup, string optionalFileNamePart)
		{
			if (types == null || types.Length == 0)
			{
				throw new ArgumentNullException("types", "Image type array is null or empty");
			}

			eImageFormat format;
			// The check goes by file extension only; content that does not decode fails later, in
			// the Bitmap constructor.
			if (!IsSupportedExtension(fup.FileName, out format))
			{
				throw new ImageFactoryTypeNotSupportedException(fup.FileName);
			}
			// Compared with the stream length in bytes, before any decoding.
			if (!IsSupporterImageSize(fup.InputStream.Length))
			{
				throw new ImageFactoryFileSizeException(fup.FileName, fup.InputStream.Length, config.MaxImageSize);
			}

			sSavedImageData[] retArr = new sSavedImageData[types.Length];
			try
			{
				// The decoded original is shared by every type in the loop and disposed only after
				// all of them.
				using (Bitmap original = new Bitmap(fup.InputStream))
				{
					for (int i = 0; i < types.Length; i++)
					{
						Bitmap bitmap = null;
						try
						{
							ImageFactoryTypeElement el = types[i];
							bitmap = ResizeBitmapIfNeeded(el.MaxSize, el.Resize, original);
							if (el.Watermark != null)
							{
								// A copy is asked for only when the bitmap is still the shared
								// original, because drawing would otherwise change it for the
								// later types.
								bitmap = ApplyWaterMark(el, bitmap, bitmap == original);
							}
							if (el.RotateFlip != RotateFlipType.RotateNoneFlipNone)
							{
								// RotateFlip works in place, so the shared original is copied
								// before it is rotated.
								if (bitmap == original) bitmap = new Bitmap(original);
								bitmap.RotateFlip(el.RotateFlip);
							}

							string fileName = getTargetFileName(group, el, id0, fup.FileName, optionalFileNamePart);
							string localFile = group.getImageLocalPath(fileName);
							string dir = Path.GetDirectoryName(localFile);
							if (!Directory.Exists(dir))
							{
								Directory.CreateDirectory(dir);
							}
							else if (!group.FileRewrite && File.Exists(localFile))
							{
								GenerateUniqueFileName(ref localFile, ref fileName);
							}

							// With Original the output keeps the upload's own format, taken from
							// its extension.
							eImageFormat targetFormat = el.TargetFormat == eImageFormat.Original ? format : el.TargetFormat;
							if (targetFormat == eImageFormat.JPG)
							{
								using (EncoderParameters encParams = new EncoderParameters(1))
								{
									// CompressionLevel is passed to the encoder as the JPEG
									// quality value.
									encParams.Param[0] = new EncoderParameter(Encoder.Quality, (long)el.CompressionLevel);
									TrySaveBitmap(bitmap, localFile, _codecInfo[2], encParams);
								}
							}
							else
							{
								TrySaveBitmap(bitmap, localFile, _codecInfo[(int)targetFormat - 1], null);
							}

							long fileSize = new FileInfo(localFile).Length;
							// Reads the size back from disk, so it is the encoded file's size, not
							// the size of the upload.
							retArr[i] = group.CreateSavedImageData(el.ImageType, fileName, targetFormat, bitmap.Size, fileSize);
						}
						catch (Exception ex)
						{
							throw new ImageFactoryException("Unable to process imageType: " + types[i].ImageType.ToString(), ex);
						}
						finally
						{
							if (bitmap != null && bitmap != original)
							{
								bitmap.Dispose();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure for one type stops the rest; files already written for earlier types
				// stay on disk.
				throw new ImageFactoryException(string.Format("Unable to save bitmap, idGroup: {0} ({1})", group.ID, group.Name), ex);
			}

			// Handlers run only after every type has been saved, and get the complete array.
			if (config.ImageHandlers != null)
			{
				foreach (ImageEventHandlerElement handlerElement in config.ImageHandlers)
				{
					try
					{
						handlerElement.handler.OnImageSaved(id0, retArr);
					}
					catch (Exception ex)
					{
						// A failing handler is skipped unless StopOnError is set; then the
						// exception reaches the caller even though the files are saved.
						if (handlerElement.StopOnError)
						{
							throw new ImageFactoryEventHandlerException("An error occured in save handler", handlerElement.TypeName, ex);
						}
					}
				}
			}
			return retArr;
		}

		/// <summary>
		/// Deletes existing image files of group
		/// </summary>
		/// <param name="group">Group</param>
		/// <param name="id0">Identifier passed to handlers</param>
		/// <param name="fileNames">File names</param>
		/// <returns>Deleted images data</returns>
		private static sDeletedImageData[] DeleteBitmaps(ImageFactoryGroupElement group, int id0, params string[] fileNames)
		{
			List<sDeletedImageData> retList = new List<sDeletedImageData>();
			foreach (string fileName in fileNames)
			{
				if (string.IsNullOrEmpty(fileName)) continue;

				string localFile = Path.Combine(group.LocalPath, fileName);
				// Names that resolve outside the group folder, such as ones using "..", are
				// skipped without an error.
				if (!IsWithinFolder(group.LocalPath, localFile)) continue;
				if (File.Exists(localFile))
				{
					TryDeleteBitmap(localFile);
					// Only files that existed are reported; missing names are left out, so the
					// array can be empty, and handlers are still called with it.
					retList.Add(group.CreateDeletedImageData(localFile));
				}
			}
			sDeletedImageData[] retArr = retList.ToArray();

			if (config.ImageHandlers != null)
			{
				foreach (ImageEventHandlerElement handlerElement in config.ImageHandlers)
				{
					try
					{
						handlerElement.handler.OnImageDeleted(id0, retArr);
					}
					catch (Exception ex)
					{
						if (handlerElement.StopOnError)
						{
							throw new ImageFactoryEventHandlerException("An error occured in delete handler", handlerElement.TypeName, ex);
						}
					}
				}
			}
			return retArr;
		}

		/// <summary>
		/// Checks that path resolves to a location under the given folder
		/// </summary>
		/// <param name="folder">Base folder</param>
		/// <param name="path">Path to check</param>
		/// <returns>True if path lies within folder</returns>
		private static bool IsWithinFolder(string folder, string path)
		{
			// An empty folder means the current directory.
			string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				// The trailing separator stops a sibling folder that shares a prefix, such as
				// "img2" next to "img", from counting as inside.
				root += Path.DirectorySeparatorChar;
			}
			string full = Path.GetFullPath(path);
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Tries to save bitmap n-times
		/// </summary>
		/// <param name="bitmap">Saved bitmap</param>
		/// <param name="fileName">Absolute path to target file</param>
		/// <param name="info">Image codec</param>
		/// <param name="encParams">Codec params</param>
		private static void TrySaveBitmap(Bitmap bitmap, string fileName, ImageCodecInfo info, EncoderParameters encParams)
		{
			// Retries only errors outside the two types re-thrown below; with a count of zero or
			// less nothing is saved and no error is raised.
			int trycount = config.SaveTryCount;
			int trydelay = config.SaveTryDelay;
			while (trycount > 0)
			{
				try
				{
					bitmap.Save(fileName, info, encParams);
				}
					// fatal exceptions ==> re-throw
				catch (System.Runtime.InteropServices.ExternalException ex)
				{
					throw ex;
				}
				catch (ArgumentNullException ex)
				{
					throw ex;
				}

				//"atempt save error"
				catch (Exception ex)
				{
					trycount--;
					if (trycount <= 0) throw ex;
					Thread.Sleep(trydelay);
					continue;
				}
				break;
			}
		}

		/// <summary>
		/// Tries to delete file n-times
		/// </summary>
		/// <param name="fileName">Absolute path to target file</param>
		private static void TryDeleteBitmap(string fileName)
		{
			// Uses the same retry settings as saving. Only IOException is retried; a file that is
			// already gone counts as deleted.
			int trycount = config.SaveTryCount;
			int trydelay = config.SaveTryDelay;
			while (trycount > 0)
			{
				try
				{
					File.Delete(fileName);
				}
					//"atempt delete error - unrecoverable"
				catch (FileNotFoundException) { }

				//"atempt save error - recoverable"
				catch (IOException ex)
				{
					trycount--;
					if (trycount <= 0)
					{
						throw ex;
					}
					Thread.Sleep(trydelay);
					continue;
				}

				// fatal exceptions ==> re-throw
				catch (Exception ex)
				{
					throw ex;
				}
				break;
			}
		}

		/// <summary>
		/// Generates unique file name for such file, that already exists
		/// </summary>
		/// <param name="localFile">Absolute path to file</param>
		/// <param name="fileName">File name</param>
		private static void GenerateUniqueFileName(ref string localFile, ref string fileName)
		{
			string ext = Path.GetExtension(localFile);
			string dir = Path.GetDirectoryName(localFile);
			// For example "c:\img\a.jpg" becomes "c:\img\a-", and the new name is one past the
			// highest numeric suffix in use, such as "a-0003.jpg" when "a-0002.jpg" exists.
			string newValue = localFile.Substring(0, localFile.Length - ext.Length) + "-";

			string searchPattern = Path.GetFileNameWithoutExtension(localFile) + "-*" + ext;

			int initialValue = 0;

			foreach (string existingFileName in Directory.GetFiles(dir, searchPattern, SearchOption.TopDirectoryOnly))
			{
				int overrideValue;
				// Suffixes that do not parse as integers are ignored, so the count starts from 0
				// if there are none.
				int overrideLength = existingFileName.Length - ext.Length - newValue.Length;
				if (overrideLength > 0
					&& int.TryParse(existingFileName.Substring(newValue.Length, overrideLength), out overrideValue)
					&& overrideValue >= initialValue) initialValue = overrideValue + 1;
			}

			// The suffix is zero-padded to at least four digits; a higher number simply comes out
			// longer.
			string newIndex = initialValue.ToString("D4");

			localFile = newValue + newIndex + ext;
			// Assumes fileName ends with the same extension as localFile.
			fileName = fileName.Substring(0, fileName.Length - ext.Length) + "-" + newIndex + ext;
		}

		#endregion

		/// <summary>
		/// Maps path to local path
		/// </summary>
		/// <param name="relPath">Path to map</param>
		internal static string MapLocalPath(string relPath)
		{
			if (string.IsNullOrEmpty(relPath)) throw new ArgumentException();
			// Paths that do not start with '~' are returned as they are.
			if (relPath[0] != '~') return relPath;
			if (HttpContext.Current != null)
			{
				return HttpContext.Current.Server.MapPath(relPath);
			}
			// Without an HTTP context, "~/x" is resolved against the application base directory by
			// dropping the first two characters.
			if (relPath.Length <= 2) return AppDomain.CurrentDomain.BaseDirectory;
			else return AppDomain.CurrentDomain.BaseDirectory + relPath.Substring(2);
		}

		/// <summary>
		/// Checks if extension is supported for image upload
		/// </summary>
		/// <param name="fileName">Upload file name</param>
		/// <returns>True if ok</returns>
		public static bool IsSupportedExtension(string fileName, out eImageFormat format)
		{
			switch (Path.GetExtension(fileName).ToLower())
			{
				case ".jpg":
				case ".jpeg":
					format = eImageFormat.JPG;
					return true;
				case ".png":
					format = eImageFormat.PNG;
					return true;
				case ".gif":
					format = eImageFormat.GIF;
					return true;
				default:
					format = eImageFormat.Original;
					return false;
			}
		}

		/// <summary>
		/// Checks if size fits in upload boundaries
		/// </summary>
		/// <param name="size">Upload file size</param>
		/// <returns>True if ok</returns>
		public static bool IsSupporterImageSize(long size)
		{
			// The limit is inclusive: a size equal to MaxImageSize passes.
			return (size <= config.MaxImageSize);
		}

		private delegate Bitmap delImageResize(Bitmap source, Size bounds, bool canExpand);
	}
}
