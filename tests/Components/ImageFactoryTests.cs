/*
 * Tests of ImageFactory that each run in a fresh AppDomain through ConfiguredDomain.Run, so the
 * ImageFactory section comes from a config file written for that run. WriteConfiguration puts a
 * 10x10 blue watermark and the config into a new temp folder. Save and Crop run inside that
 * domain, read the argument set by the test and hand back plain strings or a Size, or the name of
 * the ImageFactoryException type thrown. Group 1 (products) has a watermarked 40x40 PNG thumbnail
 * and a detail with no maxSize; group 2 (banners) has a 40x40 thumbnail resized by Crop.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using cz.ZentaVia.Components.Graphics;
using Xunit;

namespace Backend.Tests.Components
{
    public class ImageFactoryTests
    {
        /// <summary>
        /// A solid PNG of the given size and colour, used as the bytes of an upload or of the
        /// watermark file.
        /// </summary>
        private static byte[] Png(int width, int height, Color color)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bitmap))
            using (MemoryStream ms = new MemoryStream())
            {
                gr.Clear(color);
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        private static string WriteConfiguration()
        {
            // A new folder per call, so saved images of one test never meet those of another, and
            // the paths written into the config are absolute.
            string dir = Path.Combine(Path.GetTempPath(), "img-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "mark.png"), Png(10, 10, Color.Blue));
            string configFile = Path.Combine(dir, "app.config");
            File.WriteAllText(configFile,
                "<configuration><configSections><sectionGroup name=\"ZentaVia\">" +
                "<section name=\"ImageFactory\" type=\"cz.ZentaVia.Components.Graphics.ImageFactoryConfigSection, cz.ZentaVia.Components\" />" +
                "</sectionGroup></configSections><ZentaVia><ImageFactory maxImageSize=\"100000\">" +
                "<watermarks><add name=\"mark\" localPath=\"" + dir + "/mark.png\" resize=\"None\" align=\"BottomRight\" /></watermarks>" +
                "<groups><add id=\"1\" name=\"products\" localPath=\"" + dir + "/img\" relPath=\"/img\" filePattern=\"product{0}\"><types>" +
                "<add imageType=\"Thumbnail\" maxSize=\"40, 40\" suffix=\"_t\" targetFormat=\"PNG\" watermark=\"mark\" />" +
                "<add imageType=\"Detail\" suffix=\"_d\" />" +
                "</types></add>" +
                "<add id=\"2\" name=\"banners\" localPath=\"" + dir + "/img\" relPath=\"/img\" filePattern=\"banner{0}\"><types>" +
                "<add imageType=\"Thumbnail\" maxSize=\"40, 40\" resize=\"Crop\" />" +
                "</types></add></groups></ImageFactory></ZentaVia></configuration>");
            return configFile;
        }

        /// <summary>
        /// Runs in the configured domain: the argument holds the posted file name and content,
        /// which are saved for group 1 under id 7, and each saved image comes back as local path
        /// and relative path joined by '|'.
        /// </summary>
        private static void Save()
        {
            object[] upload = (object[])ConfiguredDomain.Argument;
            try
            {
                sSavedImageData[] saved = ImageFactory.SaveBitmap(1, 7, new ImageFactoryUploader(ConfiguredDomain.PostedFile((string)upload[0], (byte[])upload[1])), null);
                ConfiguredDomain.Result = Array.ConvertAll(saved, it => Path.Combine(it.localDirectory, it.localFileName) + "|" + it.relativePath);
            }
            catch (ImageFactoryException ex)
            {
                ConfiguredDomain.Result = ex.GetType().Name;
            }
        }

        [Fact]
        public void SavesEachImageTypeOfTheGroupResizedAndWatermarked()
        {
            string config = WriteConfiguration();
            string[] saved = (string[])ConfiguredDomain.Run(config, new object[] { "photo.png", Png(100, 80, Color.Red) }, Save);

            string dir = Path.GetDirectoryName(config);
            // Each name is filePattern product{0} filled with 7, plus the type's suffix and .png,
            // in the order the types are configured; the detail has no targetFormat and still ends
            // in .png.
            Assert.Equal(new[] { dir + "/img/product7_t.png|/img/product7_t.png", dir + "/img/product7_d.png|/img/product7_d.png" }, saved);
            using (Bitmap thumbnail = new Bitmap(dir + "/img/product7_t.png"))
            {
                // Fitting 100x80 into 40x40 scales by 2.5, giving 40x32; the bottom-right pixel is
                // blue from the BottomRight watermark, while the top-left stays red.
                Assert.Equal(new Size(40, 32), thumbnail.Size);
                Assert.Equal(Color.Blue.ToArgb(), thumbnail.GetPixel(39, 31).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), thumbnail.GetPixel(0, 0).ToArgb());
            }
            using (Bitmap detail = new Bitmap(dir + "/img/product7_d.png"))
            {
                // The detail type has no maxSize, so the image keeps its 100x80.
                Assert.Equal(new Size(100, 80), detail.Size);
                Assert.Equal(Color.Red.ToArgb(), detail.GetPixel(99, 79).ToArgb());
            }
        }

        /// <summary>
        /// Resizes the argument image as a thumbnail of group 2, whose resize is Crop, and hands
        /// back its Size or the exception type name.
        /// </summary>
        private static void Crop()
        {
            using (Bitmap original = new Bitmap(new MemoryStream((byte[])ConfiguredDomain.Argument)))
            {
                try
                {
                    ConfiguredDomain.Result = ImageFactory.ResizeBitmapIfNeeded(2, eImageType.Thumbnail, original).Size;
                }
                catch (ImageFactoryException ex)
                {
                    ConfiguredDomain.Result = ex.GetType().Name;
                }
            }
        }

        [Fact]
        public void CropsAnImageTooLargeOnOneSideOnly()
        {
            // Only the width of 100x30 exceeds 40x40, so cropping cuts it to 40 and keeps the
            // height of 30, where scaling to fit would give 40x12.
            Assert.Equal(new Size(40, 30), ConfiguredDomain.Run(WriteConfiguration(), Png(100, 30, Color.Red), Crop));
        }

        [Fact]
        public void RefusesAnUnsupportedExtensionAndATooLargeFile()
        {
            string config = WriteConfiguration();
            // A .bmp name is refused by its type although the content is a PNG; 100001 bytes are
            // one over maxImageSize.
            Assert.Equal("ImageFactoryTypeNotSupportedException", ConfiguredDomain.Run(config, new object[] { "photo.bmp", Png(10, 10, Color.Red) }, Save));
            Assert.Equal("ImageFactoryFileSizeException", ConfiguredDomain.Run(config, new object[] { "photo.png", new byte[100001] }, Save));
        }
    }
}
