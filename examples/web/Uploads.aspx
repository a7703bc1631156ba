<%@ Page Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="cz.ZentaVia.Web.Uploads" %>
<%@ Import Namespace="cz.ZentaVia.Components.Graphics" %>
<script runat="server">
    // A file saved as posted or encrypted after FileUploadValidator's check (App_Data/upload),
    // and an image saved by ImageFactory as the types of group 1 of web.config (upload/img)
    private static readonly string[] AllowedExtensions = { ".txt", ".pdf", ".png", ".jpg" };
    private const long MaxFileSize = 102400;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (Request.HttpMethod != "POST") return;

        string dir = Server.MapPath("~/App_Data/upload");
        Directory.CreateDirectory(dir);
        // Read from Request.Files: Mono's FileUpload hands over its file only on a postback with view state
        HttpPostedFile raw = Request.Files[fuRaw.UniqueID], encrypted = Request.Files[fuEncrypted.UniqueID], image = Request.Files[fuImage.UniqueID];
        if (raw != null && raw.ContentLength > 0)
        {
            SaveValidated(new RawFileUploader(raw), Path.Combine(dir, Path.GetFileName(raw.FileName)));
        }
        if (encrypted != null && encrypted.ContentLength > 0)
        {
            string password = Request.Form[tbPassword.UniqueID];
            if (String.IsNullOrEmpty(password)) lblResult.Text += "Encrypted upload: a password is needed. ";
            else SaveValidated(new EncryptedFileUploader(encrypted, password), Path.Combine(dir, Path.GetFileName(encrypted.FileName) + ".encrypted"));
        }
        if (image != null && image.ContentLength > 0)
        {
            try
            {
                sSavedImageData[] saved = ImageFactory.SaveBitmap(1, DateTime.Now.Second, new ImageFactoryUploader(image), null);
                foreach (sSavedImageData savedImage in saved)
                {
                    lblResult.Text += String.Format("Image saved: {0} {1}x{2} ({3} bytes) <img src=\"{4}\" alt=\"{0}\" /> ",
                        savedImage.imgType, savedImage.dimensions.Width, savedImage.dimensions.Height, savedImage.fileSize, savedImage.relativePath);
                }
            }
            catch (ImageFactoryException ex)
            {
                lblResult.Text += "Image refused: " + HttpUtility.HtmlEncode(ex.Message) + " ";
            }
        }
    }

    private void SaveValidated(IFileUploader upload, string target)
    {
        eFileUploadViloation violation = FileUploadValidator.Validate(upload, AllowedExtensions, MaxFileSize);
        if (violation != eFileUploadViloation.Ok)
        {
            lblResult.Text += "Refused: " + violation + ". ";
            return;
        }
        lblResult.Text += "Saved: " + HttpUtility.HtmlEncode(Path.GetFileName(upload.SaveAs(target, eExistingFileHandling.SaveInSequence))) + ". ";
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Uploads</title></head>
<body>
  <h1>Uploads</h1>
  <form id="frmUploads" runat="server" enctype="multipart/form-data">
    <p>File (.txt, .pdf, .png, .jpg up to 100 KB): <asp:FileUpload ID="fuRaw" runat="server" /></p>
    <p>Encrypted file: <asp:FileUpload ID="fuEncrypted" runat="server" /> password <asp:TextBox ID="tbPassword" runat="server" TextMode="Password" /></p>
    <p>Image (.jpg, .png, .gif): <asp:FileUpload ID="fuImage" runat="server" /></p>
    <input type="submit" value="Upload" />
    <p id="result"><asp:Literal ID="lblResult" runat="server" /></p>
  </form>
</body>
</html>
