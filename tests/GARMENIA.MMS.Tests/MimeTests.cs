/*
 * Checks the MIME text built by MmsMessage.Compile and Multipart.ToString: part headers, the body
 * in each transfer encoding, how multiparts nest, and the size refusal.
 */
using System;
using System.Drawing.Imaging;
using System.Text;
using System.Text.RegularExpressions;
using GARMENIA.MMS.Enums;
using GARMENIA.MMS.Mime;
using GARMENIA.MMS.Smil.Codecs;
using GARMENIA.MMS.Smil.Mime;
using Xunit;

namespace GARMENIA.MMS.Tests
{
    public class MimeTests
    {
        [Fact]
        public void MmsMessageCompilesSmilAndAttachments()
        {
            var image = TestFiles.Image(16, 16, ImageFormat.Png);
            var message = new MmsMessage { Smil = "<smil><body><par><img src=\"photo.png\"/></par></body></smil>" };
            message.AddAttachment(TestFiles.Write("photo.png", image), "image/png", ETransferEncodingTypes.Base64);
            message.AddAttachment("hello.txt", "text/plain", ETransferEncodingTypes.SevenBit, Encoding.ASCII.GetBytes("Hello"));
            // Length stays 0 until Compile builds Message.
            Assert.Equal(0, message.Length);

            message.Compile();

            // The root part uses boundary "Smil" and starts at main.smil. That part holds the SMIL
            // as UTF-8 bytes encoded in Base64.
            Assert.StartsWith("Content-Type: multipart/related; boundary=\"Smil\"; type=\"application/smil\"; start=\"<main.smil>\"", message.Message);
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(message.Smil)), TestFiles.PartBody(message.Message, "main.smil"));
            Assert.Contains("Content-Type: image/png; name=photo.png", message.Message);
            Assert.Equal(Convert.ToBase64String(image), TestFiles.PartBody(message.Message, "photo.png"));
            // The 7bit part body is written as the plain text "Hello".
            Assert.Contains("Content-Transfer-Encoding: 7bit", message.Message);
            Assert.Equal("Hello", TestFiles.PartBody(message.Message, "hello.txt"));
        }

        [Fact]
        public void QuotedPrintableAttachmentIsEncodedAndLabelled()
        {
            // The '=' in "2+2=4" and the UTF-8 bytes of the Turkish letters force escapes. The
            // 90-character run exceeds the 76-character line limit.
            var text = Encoding.UTF8.GetBytes("Gönderildi: 2+2=4, şimdi ğüçö\r\n" + new string('x', 90));
            var message = new MmsMessage { Smil = "<smil/>" };
            message.AddAttachment("note.txt", "text/plain; charset=utf-8", ETransferEncodingTypes.QuotedPrintable, text);

            message.Compile();

            // "; name=" and the file name are appended after the whole given type, charset
            // included. The transfer encoding follows on the next line.
            Assert.Contains("Content-Type: text/plain; charset=utf-8; name=note.txt" + Environment.NewLine + "Content-Transfer-Encoding: quoted-printable", message.Message);
            var body = TestFiles.PartBody(message.Message, "note.txt");
            Assert.StartsWith("G=C3=B6nderildi: 2+2=3D4", body);
            Assert.Equal(text, new QuotedPrintable().Decode(body));
        }

        [Fact]
        public void ContentPartsInEachEncodingNestInMultipart()
        {
            var content = new byte[] { 72, 105, 0xC3, 0xA7, 10 };
            var inner = new Multipart("Inner", "inner.mime");
            inner.Parts.Add(new ContentPart("text/plain", "a.txt", ETransferEncodingTypes.SevenBit, Encoding.ASCII, "plain"));
            inner.Parts.Add(new ContentPart("text/plain", "b.txt", ETransferEncodingTypes.EightBit, content));
            inner.Parts.Add(new ContentPart("application/octet-stream", "c.bin", ETransferEncodingTypes.Base64WithBreaks, new byte[100]));
            var outer = new Multipart("Outer");
            var loaded = new ContentPart("image/png", "d.png", ETransferEncodingTypes.Base64);
            loaded.LoadFromFile(TestFiles.Write("d.png", content));
            outer.Parts.Add(loaded);
            outer.Parts.Add(inner);
            outer.Parts.Add(new DirectPart("This is a direct part."));
            outer.Parts.Add(new ContentPart(null) { Content = content });

            var mime = outer.ToString();

            // The type and start of a multipart come from its first part: d.png for the outer one
            // and a.txt for the inner one. A multipart given a file name also gets an attachment
            // disposition.
            Assert.StartsWith("Content-Type: multipart/related; boundary=\"Outer\"; type=\"image/png\"; start=\"<d.png>\"", mime);
            Assert.Equal(Convert.ToBase64String(content), TestFiles.PartBody(mime, "d.png"));
            Assert.Contains("--Outer" + Environment.NewLine + "Content-Type: multipart/related; boundary=\"Inner\"; type=\"text/plain\"; start=\"<a.txt>\"" + Environment.NewLine + "Content-Disposition: attachment; filename=inner.mime", mime);
            Assert.Equal("plain", TestFiles.PartBody(mime, "a.txt"));
            Assert.Contains("Content-Transfer-Encoding: 8bit", mime);
            // An 8bit body is the raw bytes read back through Encoding.Default.
            Assert.Equal(Encoding.Default.GetString(content), TestFiles.PartBody(mime, "b.txt"));
            // Base64WithBreaks matches Convert's InsertLineBreaks output.
            Assert.Equal(Convert.ToBase64String(new byte[100], Base64FormattingOptions.InsertLineBreaks), TestFiles.PartBody(mime, "c.bin"));
            // A DirectPart's text goes between the boundaries with no headers, right after the
            // inner closing boundary.
            Assert.Contains("--Inner--" + Environment.NewLine + "--Outer" + Environment.NewLine + "This is a direct part." + Environment.NewLine + "--Outer", mime);
            // Some part, such as the one with no file name, gets a Content-ID of 15 capital
            // letters.
            Assert.Matches(new Regex("Content-ID: <[A-Z]{15}>"), mime);
            Assert.EndsWith("--Outer--", mime);
        }

        [Fact]
        public void MultipartOverTheSizeLimitIsRefused()
        {
            var multipart = new Multipart();
            multipart.Parts.Add(new ContentPart("application/octet-stream", "big.bin", ETransferEncodingTypes.Base64, new byte[768000]));

            // In Base64, 768000 bytes become 1024000 characters, and ToString refuses a multipart
            // that size with ApplicationException.
            Assert.Throws<ApplicationException>(() => multipart.ToString());
        }
    }
}
