/*
 * Checks SmilDocument from outside: each test adds image or video slides from files written to
 * temporary folders, then matches exact fragments of the BuildSmilText or BuildAveaMMSText output.
 * The MIME checks read part bodies through TestFiles.PartBody, so they rely on each part carrying
 * Content-ID and Content-Length headers.
 */
using System;
using System.Drawing.Imaging;
using Xunit;

namespace GARMENIA.MMS.Tests
{
    public class SmilDocumentTests
    {
        private readonly byte[] m_Image = TestFiles.Image(32, 24, ImageFormat.Png);
        /// <summary>
        /// Only the count (12) and the Base64 form of these bytes are checked; the Avea test
        /// expects a size of 12 from them.
        /// </summary>
        private readonly byte[] m_Video = { 0, 0, 0, 24, 102, 116, 121, 112, 109, 112, 52, 50 };

        [Fact]
        public void ImageAndVideoSlidesCompileToMultipartRelated()
        {
            var document = new SmilDocument();
            // Slide numbers start at 1, and part names are expected from the slide kind and that
            // number, not the source file name: photo.png becomes image1.png.
            Assert.Equal(1, document.AddImageSlide(TestFiles.Write("photo.png", m_Image), 3000));
            Assert.Equal(2, document.AddVideoSlide(TestFiles.Write("clip.mp4", m_Video), 5000));

            var mime = document.BuildSmilText();

            Assert.StartsWith("Content-Type: multipart/related; boundary=\"Smil\"; type=\"application/smil\"; start=\"<main.smil>\"", mime);
            var smil = TestFiles.PartBody(mime, "main.smil");
            Assert.Contains("<par dur=\"3000ms\"><img src=\"image1.png\" region=\"image\" dur=\"3000ms\" /></par>", smil);
            Assert.Contains("<par dur=\"5000ms\"><ref src=\"video2.mp4\" region=\"video\" dur=\"5000ms\" /></par>", smil);
            Assert.Contains("Content-Type: image/png; name=image1.png", mime);
            Assert.Contains("Content-Type: video/mp4; name=video2.mp4", mime);
            // Parts are expected as Base64 with line breaks, and PartBody cuts by Content-Length,
            // so that header must count the wrapped text.
            Assert.Equal(Convert.ToBase64String(m_Image, Base64FormattingOptions.InsertLineBreaks), TestFiles.PartBody(mime, "image1.png"));
            Assert.Equal(Convert.ToBase64String(m_Video, Base64FormattingOptions.InsertLineBreaks), TestFiles.PartBody(mime, "video2.mp4"));
            Assert.EndsWith("--Smil--", mime);
        }

        [Fact]
        public void DeletedSlideLeavesSmilAndMime()
        {
            var document = new SmilDocument();
            var first = document.AddImageSlide(TestFiles.Write("photo.png", m_Image), 3000);
            document.AddVideoSlide(TestFiles.Write("clip.mp4", m_Video), 5000);

            // After slide 1 is deleted the video keeps the name video2.mp4, so numbers are
            // expected not to shift; a second delete must throw.
            document.DeleteSlide(first);

            var mime = document.BuildSmilText();
            Assert.DoesNotContain("image1.png", mime);
            Assert.Contains("<ref src=\"video2.mp4\"", mime);
            Assert.Contains("Content-ID: <video2.mp4>", mime);
            Assert.Equal("Slide not found", Assert.Throws<Exception>(() => document.DeleteSlide(first)).Message);
        }

        [Fact]
        public void AveaTextCarriesEachSlide()
        {
            var document = new SmilDocument();
            document.AddVideoSlide(TestFiles.Write("clip.mp4", m_Video), 5000);
            // The bytes here are PNG, yet the expected subtype is jpeg, so the subtype is expected
            // to follow the extension; the ampersand must come out escaped.
            document.AddImageSlide(TestFiles.Write("photo & logo.jpg", m_Image), 3000);
            document.AddVideoSlide(TestFiles.Write("clip.MPEG", m_Video), 4000);

            var text = document.BuildAveaMMSText();

            Assert.StartsWith("<typ:slide duration=\"5000\">", text);
            Assert.Contains("<typ:filename>clip.mp4</typ:filename>", text);
            Assert.Contains("<typ:size>12</typ:size>", text);
            Assert.Contains("<typ:binaryContent>" + Convert.ToBase64String(m_Video) + "</typ:binaryContent>", text);
            Assert.Contains("<typ:mimeSubType>mp4</typ:mimeSubType>", text);
            // Indentation of 40 and 36 spaces and the CRLF line breaks are matched exactly, so any
            // change to the layout fails these checks.
            Assert.Contains("<typ:imageObject>\r\n" + new string(' ', 40) + "<typ:filename>photo &amp; logo.jpg</typ:filename>", text);
            Assert.Contains("<typ:mimeSubType>jpeg</typ:mimeSubType>\r\n" + new string(' ', 36) + "</typ:imageObject>", text);
            // The extension .MPEG in upper case is expected as mpeg.
            Assert.Contains("<typ:mimeSubType>mpeg</typ:mimeSubType>", text);
            Assert.EndsWith("</typ:slide>", text);
        }

        [Fact]
        public void UnsupportedFileTypeIsRefused()
        {
            var document = new SmilDocument();
            var path = TestFiles.Write("notes.txt", new byte[] { 65 });

            Assert.Equal("Mime type not found", Assert.Throws<Exception>(() => document.AddImageSlide(path, 1000)).Message);
        }
    }
}
