/*
 * Turns an MMS document into SMIL markup: Export builds an XML tree with a head, whose layout
 * holds one region per image and text of each slide, and a body with one par element per slide.
 * The head and body each count slides from zero in the same order, so the ids "Image0", "Text0"
 * and so on that GetHead gives to regions match the region attributes that GetMediaElement writes.
 * ExportAvea walks the same slides on its own and builds a string of typ-prefixed fragments that
 * carry each slide's media as base64.
 */
using GARMENIA.App.Client.MMS.Web.UI;
using System.Xml;
using System.Text;
using System;
using System.Security;
namespace GARMENIA.MMS.Smil
{
    /// <summary>
    /// Smil Composition class
    /// </summary>
    
    sealed class SmilExporter
    {
        #region Constructor
        /// <summary>
        /// Constructor Smil
        /// </summary>
        public SmilExporter()
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Export to Smil Format
        /// </summary>
        /// <param name="doc">Mms Compose document</param>
        /// <returns>Smil Format</returns>
        public string Export(MmsDocument doc)
        {
            // Every node is created from this XmlDocument, which owns them all; nodes made by
            // another document could not be appended here.
            XmlDocument xDoc = new XmlDocument();
            XmlElement topNode = xDoc.CreateElement("smil");

            //Add Headers
            XmlElement headNode = GetHead(xDoc, doc);
            topNode.AppendChild(headNode);

            //Add Slides
            XmlElement bodyNode = xDoc.CreateElement("body");
            // This counter must advance exactly as GetHead's does so each slide's media points at
            // the regions made for that slide.
            int slideIndex = 0;
            foreach (MmsSlide slide in doc.Slides)
            {
                XmlElement parNode = xDoc.CreateElement("par");

                #region Slide Duration
                // A zero or negative duration writes no dur attribute. For example, 2.5 seconds
                // gives TotalMilliseconds 2500 and dur="2500ms".
                if (slide.Duration > TimeSpan.Zero)
                {
                    XmlAttribute durAtrr = xDoc.CreateAttribute("dur");
                    durAtrr.Value = string.Format("{0}ms", slide.Duration.TotalMilliseconds);
                    parNode.Attributes.Append(durAtrr);
                }
                #endregion

                // GetMediaElement returns an element even when the slide has no image or text,
                // giving a region with no src, so these null checks only skip unknown media types;
                // the image goes before the text in each par.
                XmlElement imageNode = GetMediaElement(xDoc, "image", slide.Image, slideIndex);
                if (imageNode != null)
                    parNode.AppendChild(imageNode);
                XmlElement textNode = GetMediaElement(xDoc, "text", slide.Text, slideIndex);
                if (textNode != null)
                    parNode.AppendChild(textNode);

                bodyNode.AppendChild(parNode);
                slideIndex++;
            }
            topNode.AppendChild(bodyNode);


            // The smil element is attached last and no declaration node is created, so OuterXml
            // starts directly with the smil tag.
            xDoc.AppendChild(topNode);

            return xDoc.OuterXml;
        }
        /// <summary>
        /// Builds the head: the root layout is sized from the first slide alone, then two regions
        /// are added for each slide according to its layout template.
        /// </summary>
        private XmlElement GetHead(XmlDocument doc, MmsDocument mmsDoc)
        {
            XmlElement result = doc.CreateElement("head");
            XmlElement layoutNode = doc.CreateElement("layout");
            // With no slides, the layout element stays empty and no root-layout is written.
            if (mmsDoc.Slides.Count > 0)
            {
                XmlElement rootLayoutNode = doc.CreateElement("root-layout");
                XmlAttribute att = doc.CreateAttribute("backgroundColor");
                att.Value = "#FFFFFF";
                rootLayoutNode.Attributes.Append(att);
                // The same white value is written under both attribute spellings.
                att = doc.CreateAttribute("background-color");
                att.Value = "#FFFFFF";
                rootLayoutNode.Attributes.Append(att);
                att = doc.CreateAttribute("width");
                // Only the first slide's width and height set the canvas; sizes of later slides
                // are not read.
                att.Value = mmsDoc.Slides[0].Width.ToString();
                rootLayoutNode.Attributes.Append(att);
                att = doc.CreateAttribute("height");
                att.Value = mmsDoc.Slides[0].Height.ToString();
                rootLayoutNode.Attributes.Append(att);
                layoutNode.AppendChild(rootLayoutNode);
            }

            int slideIndex = 0;
            foreach (MmsSlide slide in mmsDoc.Slides)
            {
                SlideLayoutTeamplate layoutTemp = slide.LayoutTemplate;
                // Only these two template values add regions; for any other value the slide gets
                // no region, while its media elements still name "Image" and "Text" ids.
                switch (layoutTemp)
                {
                    case SlideLayoutTeamplate.HorizontalSplitImageAtTop:
                        // GetRegion takes top, left, height, width in that order: the image fills
                        // the upper half (top 0, height 50%) and the text starts at top 50%, both
                        // full width.
                        layoutNode.AppendChild(GetRegion(doc, "Image" + slideIndex.ToString(), "0", "0", "50%", "100%"));
                        layoutNode.AppendChild(GetRegion(doc, "Text" + slideIndex.ToString(), "50%", "0", "50%", "100%"));
                        break;
                    case SlideLayoutTeamplate.ImageOnly:
                        layoutNode.AppendChild(GetRegion(doc, "Image" + slideIndex.ToString(), "0", "0", "100%", "100%"));
                        // The text region has zero size, but it still exists so the slide's text
                        // element has a region id to point at.
                        layoutNode.AppendChild(GetRegion(doc, "Text" + slideIndex.ToString(), "0", "0", "0", "0"));
                        break;
                }
                slideIndex++;
            }

            result.AppendChild(layoutNode);
            return result;

        }
        /// <summary>
        /// Builds one region element; all values are passed as strings, so percentages and plain
        /// numbers are written unchanged.
        /// </summary>
        private XmlElement GetRegion(XmlDocument doc, string id, string top, string left, string height, string width)
        {
            XmlElement result = doc.CreateElement("region");
            XmlAttribute att = doc.CreateAttribute("id");
            att.Value = id;
            result.Attributes.Append(att);
            att = doc.CreateAttribute("top");
            att.Value = top;
            result.Attributes.Append(att);
            att = doc.CreateAttribute("left");
            att.Value = left;
            result.Attributes.Append(att);
            att = doc.CreateAttribute("height");
            att.Value = height;
            result.Attributes.Append(att);
            att = doc.CreateAttribute("width");
            att.Value = width;
            result.Attributes.Append(att);
            // Every region gets fit="meet".
            att = doc.CreateAttribute("fit");
            att.Value = "meet";
            result.Attributes.Append(att);
            return result;
        }

        /// <summary>
        /// Get element of some media with fix region
        /// </summary>
        /// <param name="doc">Xml document</param>
        /// <param name="slideIndex">index of slide</param>
        /// <param name="media">Media data</param>
        /// <param name="mediaType">Type of media with the following values:image,text</param>
        /// <returns></returns>
        private XmlElement GetMediaElement(XmlDocument doc, string mediaType, MediaData media, int slideIndex)
        {
            // The media type is matched with case-sensitive ordinal comparison, so only the exact
            // strings "image" and "text" produce an element.
            if (mediaType.Equals("image"))
            {
                XmlElement imgNode = doc.CreateElement("img");
                XmlAttribute att = doc.CreateAttribute("region");
                att.Value = "Image" + slideIndex.ToString();
                imgNode.Attributes.Append(att);
                // The region attribute is always written; src is added only when media data
                // exists, and holds the file name, not the content.
                if (media != null)
                {
                    XmlAttribute att2 = doc.CreateAttribute("src");
                    att2.Value = media.FileName;
                    imgNode.Attributes.Append(att2);
                }
                return imgNode;
            }
            else
                if (mediaType.Equals("text"))
                {
                    XmlElement txtNode = doc.CreateElement("text");
                    XmlAttribute att = doc.CreateAttribute("region");
                    att.Value = "Text" + slideIndex.ToString();
                    txtNode.Attributes.Append(att);
                    if (media != null)
                    {
                        XmlAttribute att2 = doc.CreateAttribute("src");
                        att2.Value = media.FileName;
                        txtNode.Attributes.Append(att2);
                    }
                    return txtNode;
                }
            // Any other media type gives null, which Export checks for.
            return null;
        }
        /// <summary>
        /// Returns slide fragments with no root element and no namespace declaration for the typ
        /// prefix. Unlike Export, every slide gets a duration attribute, even at zero, and a
        /// missing image or text simply leaves out that object.
        /// </summary>
        public string ExportAvea(MmsDocument doc)
        {
            StringBuilder result = new StringBuilder();
            foreach (MmsSlide slide in doc.Slides)
            {
                result.Append("<typ:slide duration=\"" + slide.Duration.TotalMilliseconds.ToString() + "\">");
                if (slide.Image != null)
                {
                    // Base64 is written without line breaks; the size element holds the raw byte
                    // count, not the encoded length.
                    string binaryDataImage = Convert.ToBase64String(slide.Image.Data, Base64FormattingOptions.None);
                    // The mime subtype is the part after the first slash, so "image/jpeg" gives
                    // "jpeg"; a MimeType with no slash makes the index [1] throw.
                    result.Append("<typ:imageObject>\r\n" +
                                        "                                        <typ:filename>" + SecurityElement.Escape(slide.Image.FileName) + "</typ:filename>\r\n" +
                                        "                                        <typ:size>" + slide.Image.Data.Length.ToString() + "</typ:size>\r\n" +
                                        "                                        <typ:binaryContent>" + binaryDataImage + "</typ:binaryContent> \r\n" +
                                        "                                        <typ:mimeSubType>" + SecurityElement.Escape(slide.Image.MimeType.Split(new string[] { "/" }, StringSplitOptions.None)[1]) + "</typ:mimeSubType>\r\n" +
                                    "                                    </typ:imageObject>\r\n" +
                                    "                                    "
                            );
                }
                if (slide.Text != null)
                {
                    // Text content is base64-encoded as raw bytes, the same way as the image.
                    string binaryDataText = Convert.ToBase64String(slide.Text.Data, Base64FormattingOptions.None);
                    result.Append("<typ:textObject >\r\n" +
                                        "                                        <typ:filename>" + SecurityElement.Escape(slide.Text.FileName) + "</typ:filename>\r\n" +
                                        "                                        <typ:size>" + slide.Text.Data.Length.ToString() + "</typ:size>\r\n" +
                                        "                                        <typ:binaryContent>" + binaryDataText + "</typ:binaryContent> \r\n" +
                                        "                                        <typ:mimeSubType>" + SecurityElement.Escape(slide.Text.MimeType.Split(new string[] { "/" }, StringSplitOptions.None)[1]) + "</typ:mimeSubType>\r\n" +
                                    "                                    </typ:textObject >\r\n" +
                                    "                                    "
                            );
                }
                // Each slide close is followed by a line break and indentation so the next slide
                // lines up with the previous one.
                result.Append("</typ:slide>\r\n" +
                                "                                ");
            }
            return result.ToString();
        }
        #endregion
    }
}
