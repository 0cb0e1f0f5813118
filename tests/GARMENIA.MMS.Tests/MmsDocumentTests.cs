/*
 * Builds a two-slide document and checks how ToSmil places each slide's media in layout regions
 * and timed par elements. It also checks that ToAveaText carries every image and text with its
 * size, content and MIME subtype.
 */
using System;
using System.Drawing.Imaging;
using System.Text;
using System.Xml;
using GARMENIA.App.Client.MMS.Web.UI;
using GARMENIA.MMS.Smil;
using Xunit;

namespace GARMENIA.MMS.Tests
{
    public class MmsDocumentTests
    {
        private readonly byte[] m_Image = TestFiles.Image(16, 16, ImageFormat.Png);
        private readonly byte[] m_Text = Encoding.UTF8.GetBytes("Merhaba");

        private MmsDocument TwoSlides()
        {
            var document = new MmsDocument();
            // Neither slide sets Duration. The first slide's image leaves SlideIndex at its
            // default, and the second slide sets no Width or Height.
            document.Slides.Add(new MmsSlide
            {
                LayoutTemplate = SlideLayoutTeamplate.HorizontalSplitImageAtTop,
                Width = 176,
                Height = 144,
                Image = new MediaData { FileName = "photo.png", MimeType = "image/png", Data = m_Image },
                Text = new MediaData { FileName = "caption.txt", MimeType = "text/plain", Data = m_Text, SlideIndex = 0 }
            });
            document.Slides.Add(new MmsSlide
            {
                LayoutTemplate = SlideLayoutTeamplate.ImageOnly,
                Duration = TimeSpan.FromSeconds(2),
                Image = new MediaData { FileName = "second.png", MimeType = "image/png", Data = m_Image, SlideIndex = 1 }
            });
            return document;
        }

        [Fact]
        public void ToSmilPutsEachSlidesMediaInItsRegions()
        {
            var smil = new XmlDocument();
            smil.LoadXml(TwoSlides().ToSmil());

            // Region ids are the media kind plus the slide index. The split layout gives the text
            // region a top of 50%, and the image-only layout gives its image 100% height.
            Assert.Equal("176", smil.SelectSingleNode("/smil/head/layout/root-layout/@width").Value);
            Assert.Equal("50%", smil.SelectSingleNode("/smil/head/layout/region[@id='Text0']/@top").Value);
            Assert.Equal("100%", smil.SelectSingleNode("/smil/head/layout/region[@id='Image1']/@height").Value);

            var pars = smil.SelectNodes("/smil/body/par");
            Assert.Equal(2, pars.Count);
            // With no Duration set, a slide's par gets 5000ms, while the second slide's 2 seconds
            // give 2000ms.
            Assert.Equal("5000ms", pars[0].Attributes["dur"].Value);
            Assert.Equal("photo.png", pars[0].SelectSingleNode("img[@region='Image0']/@src").Value);
            Assert.Equal("caption.txt", pars[0].SelectSingleNode("text[@region='Text0']/@src").Value);
            Assert.Equal("2000ms", pars[1].Attributes["dur"].Value);
            Assert.Equal("second.png", pars[1].SelectSingleNode("img[@region='Image1']/@src").Value);
            // The second slide has no text, so its par holds no text element.
            Assert.Null(pars[1].SelectSingleNode("text[@region='Text1']/@src"));
        }

        [Fact]
        public void ToAveaTextCarriesImagesAndTexts()
        {
            var text = TwoSlides().ToAveaText();

            // The duration is written as a bare millisecond number. Each media object carries its
            // file name, its byte count, its Base64 content and the part of the MIME type after
            // '/'.
            Assert.StartsWith("<typ:slide duration=\"5000\"><typ:imageObject>", text);
            Assert.Contains("<typ:filename>photo.png</typ:filename>", text);
            Assert.Contains("<typ:size>" + m_Image.Length + "</typ:size>", text);
            Assert.Contains("<typ:binaryContent>" + Convert.ToBase64String(m_Image) + "</typ:binaryContent>", text);
            Assert.Contains("<typ:mimeSubType>png</typ:mimeSubType>", text);
            Assert.Contains("<typ:filename>caption.txt</typ:filename>", text);
            Assert.Contains("<typ:size>" + m_Text.Length + "</typ:size>", text);
            Assert.Contains("<typ:binaryContent>" + Convert.ToBase64String(m_Text) + "</typ:binaryContent>", text);
            Assert.Contains("<typ:mimeSubType>plain</typ:mimeSubType>", text);
            Assert.Contains("<typ:slide duration=\"2000\"><typ:imageObject>", text);
            // Splitting on the closing tag gives one more piece than there are tags, so 3 pieces
            // mean 2 slides.
            Assert.Equal(2, text.Split(new[] { "</typ:slide>" }, StringSplitOptions.None).Length - 1);
        }
    }
}
