/*
 * Tests of the upload classes on a posted file built by ConfiguredDomain.PostedFile, each saving
 * into a new temp folder from TargetFile. They cover validation of extension and size, saving in
 * sequence beside an existing file, and the layout of an encrypted file.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using cz.ZentaVia.Web.Uploads;
using Xunit;

namespace Backend.Tests.Components
{
    public class UploadTests
    {
        private static readonly byte[] Content = Encoding.UTF8.GetBytes("quarterly report");

        private static string TargetFile(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "upload-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        [Fact]
        public void ValidatedRawUploadIsSavedAsPostedAndInSequenceBesideAnExistingFile()
        {
            RawFileUploader upload = new RawFileUploader(ConfiguredDomain.PostedFile("report.pdf", Content));
            Assert.Equal(eFileUploadViloation.Ok, FileUploadValidator.Validate(upload, new[] { ".pdf", ".txt" }, 1000));

            string target = TargetFile("report.pdf");
            File.WriteAllText(target, "older");
            // report.pdf already exists, so SaveInSequence writes report-1.pdf and returns that
            // path, and its bytes must equal the posted content.
            string saved = upload.SaveAs(target, eExistingFileHandling.SaveInSequence);

            Assert.Equal(Path.Combine(Path.GetDirectoryName(target), "report-1.pdf"), saved);
            Assert.Equal(Content, File.ReadAllBytes(saved));
        }

        [Fact]
        public void ValidatorRefusesAWrongExtensionOrSize()
        {
            // Extensions are given here without a dot; .exe is refused by type, and the 16 bytes
            // of Content exceed the limit of 10.
            Assert.Equal(eFileUploadViloation.FileType, FileUploadValidator.Validate(new RawFileUploader(ConfiguredDomain.PostedFile("report.exe", Content)), new[] { "pdf" }, 1000));
            Assert.Equal(eFileUploadViloation.FileSize, FileUploadValidator.Validate(new RawFileUploader(ConfiguredDomain.PostedFile("report.pdf", Content)), new[] { "pdf" }, 10));
        }

        [Fact]
        public void EncryptedUploadHoldsHeaderAndContentReadableOnlyWithThePassword()
        {
            string target = TargetFile("report.bin");
            new EncryptedFileUploader(ConfiguredDomain.PostedFile("report.pdf", Content), "secret").SaveAs(target, eExistingFileHandling.ThrowError);

            byte[] file = File.ReadAllBytes(target);
            // The content must not appear as plain text in the saved file.
            Assert.Equal(-1, Encoding.UTF8.GetString(file).IndexOf("quarterly"));
            using (Aes aes = Aes.Create())
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes("secret", file.Take(16).ToArray(), 50000))
            {
                aes.Key = key.GetBytes(32);
                aes.IV = key.GetBytes(16);
                using (BinaryReader reader = new BinaryReader(new CryptoStream(new MemoryStream(file, 16, file.Length - 16), aes.CreateDecryptor(), CryptoStreamMode.Read)))
                {
                    // Decrypted, the file holds the original name as a length-prefixed string, the
                    // content length as Int64, then the content; ReadBytes(100) must return just
                    // the 16 bytes of Content.
                    Assert.Equal("report.pdf", reader.ReadString());
                    Assert.Equal(Content.Length, reader.ReadInt64());
                    Assert.Equal(Content, reader.ReadBytes(100));
                }
            }
        }
    }
}
