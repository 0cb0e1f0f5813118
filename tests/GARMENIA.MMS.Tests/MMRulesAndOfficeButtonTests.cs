/*
 * Checks that MMRules resizes and re-encodes images, maps format names and limits sound size, and
 * that OfficeButton renders its layout image as an image input.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web.UI;
using GARMENIA.MMS.Smil;
using Xunit;

namespace GARMENIA.MMS.Tests
{
    public class MMRulesAndOfficeButtonTests
    {
        [Fact]
        public void ImagesAreResizedAndReencoded()
        {
            var original = TestFiles.Image(64, 48, ImageFormat.Png);

            // The extension string picks the output encoding, and "JPG" yields JPEG. The result
            // has exactly the size asked for.
            using (var converted = Image.FromStream(new MemoryStream(MMRules.ConvertImage(original, new Size(32, 24), "JPG"))))
            {
                Assert.Equal(new Size(32, 24), converted.Size);
                Assert.Equal(ImageFormat.Jpeg.Guid, converted.RawFormat.Guid);
            }
            using (var converted = Image.FromStream(new MemoryStream(MMRules.ConvertImage(original, 16, 12, ImageFormat.Png))))
                Assert.Equal(ImageFormat.Png.Guid, converted.RawFormat.Guid);
            // A gif comes back as the very same array and is not resized.
            Assert.Same(original, MMRules.ConvertImage(original, new Size(8, 8), "gif"));
        }

        [Fact]
        public void FormatAndSoundRules()
        {
            Assert.Equal(ImageFormat.Png, MMRules.GetImageFormat("PNG"));
            // "bmp" maps to Jpeg here, yet IsValidImageFormat rejects it.
            Assert.Equal(ImageFormat.Jpeg, MMRules.GetImageFormat("bmp"));
            Assert.True(MMRules.IsValidImageFormat("Jpeg"));
            Assert.False(MMRules.IsValidImageFormat("bmp"));
            Assert.True(MMRules.IsValidAudioFormat("AMR"));
            Assert.False(MMRules.IsValidAudioFormat("wav"));
            // 0x19000 is 102400 bytes. That size passes for amr and one byte more fails.
            Assert.True(MMRules.CheckSoundSize(new byte[0x19000], "amr"));
            Assert.False(MMRules.CheckSoundSize(new byte[0x19001], "amr"));
        }

        [Fact]
        public void OfficeButtonRendersItsLayoutImage()
        {
            var button = new OfficeButton { ID = "layout5", LayoutTemplate = SlideLayoutTeamplate.ImageOnly, Selected = true };
            var plain = new OfficeButton();

            var html = Render(button);
            // The ID becomes the input's name. A selected button picks the "_s" variant of its
            // layout image, and a default button uses 1.png.
            Assert.StartsWith("<input type=\"image\" name=\"layout5\"", html);
            Assert.Matches("src=\"[^\"]*images/mmseditor/outlook/5_s.png\"", html);
            Assert.Contains("images/mmseditor/outlook/1.png\"", Render(plain));
        }

        private static string Render(Control control)
        {
            // RenderControl writes into an HtmlTextWriter over a StringWriter, so the markup can
            // be read back as a string.
            var writer = new StringWriter();
            control.RenderControl(new HtmlTextWriter(writer));
            return writer.ToString();
        }
    }
}
