/*
 * Collects image and video files as slides and renders them either as a SMIL multipart MMS body or
 * as a sequence of XML slide elements carrying Base64 file content. AddImageSlide and
 * AddVideoSlide raise SlideCounter, read the file into a ContentPart attachment named after the
 * slide number, and record a SmilSlide whose FileNameSmil matches that attachment's filename; the
 * number they return is the attachment Id that DeleteSlide takes. BuildSmilText turns slideList
 * into SMIL XML and packs it with every attachment into a Multipart. BuildAveaMMSText reads each
 * original file again, so the files must still exist when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GARMENIA.MMS.Mime;
using GARMENIA.MMS.Enums;
using System.Xml;
using System.IO;
using System.Security;
using System.Net.Mail;
using System.Drawing;
using GARMENIA.MMS.Utils;

namespace GARMENIA.MMS
{
    [Serializable]
    public class SmilDocument
    {
        const string ATTACHMENT_FILE_NAME_KEY = "AttachmentFileName";
        const string ATTACHMENT_FILE_DATA_KEY = "AttachmentFileData";

        /// <summary>
        /// Both lists stay null until the first slide is added; slideList keeps insertion order,
        /// which becomes the order of par elements in the SMIL body.
        /// </summary>
        public List<SmilSlide> slideList { get; set; }
        public List<SmilSlideAttachment> slideAttachmentList { get; set; }
        /// <summary>
        /// The counter only grows, so each slide number is used once per instance, even after
        /// deletions.
        /// </summary>
        private int SlideCounter { get; set; }

        public SmilDocument()
        {

        }

        #region Public Methods

        public int AddImageSlide(string fileName, int duration)
        {
            // The counter is raised before the attachment is built; if the extension is
            // unsupported, the exception comes after the increment and that number is never
            // returned.
            SlideCounter++;
            string slideSmilName = AddSlideAttachment(fileName, SlideCounter);

            if (slideList == null)
            {
                slideList = new List<SmilSlide>();
            }

            // slideType depends on which add method was called, not on the file extension; the
            // image or video prefix of the attachment name comes from the extension.
            SmilSlide newSmilSlide = new SmilSlide() { FileNameFull = fileName, FileNameSmil = slideSmilName, Duration = duration, slideType = ESmilSlideType.Image };

            slideList.Add(newSmilSlide);
            return SlideCounter;
        }

        public int AddVideoSlide(string fileName, int duration)
        {
            SlideCounter++;
            string slideSmilName = AddSlideAttachment(fileName, SlideCounter);

            if (slideList == null)
            {
                slideList = new List<SmilSlide>();
            }

            SmilSlide newSmilSlide = new SmilSlide() { FileNameFull = fileName, FileNameSmil = slideSmilName, Duration = duration, slideType = ESmilSlideType.Video };

            slideList.Add(newSmilSlide);
            return SlideCounter;
        }

        public void DeleteSlide(int slideId)
        {
            // The attachment is looked up first to capture its filename before
            // DeleteSlideAttachment removes it; that method throws on an unknown id, so
            // attachmentToDelete is non-null when RemoveAll runs.
            SmilSlideAttachment attachmentToDelete = slideAttachmentList.FirstOrDefault(item => item.Id == slideId);
            DeleteSlideAttachment(slideId);
            // Slides are matched by attachment filename, such as image3.jpg, because SmilSlide has
            // no id field.
            slideList.RemoveAll(item => item.FileNameSmil == attachmentToDelete.smilAttachmnetFileName);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Slayt Yapısı için xml oluşturur.
        /// </summary>
        /// <returns></returns>
        private string createSmilText(List<SmilSlide> slideList)
        {
            // Builds a fixed head with a black 176 by 144 root layout and two regions, then one
            // par per slide. For one 5000 ms image slide the result is <smil><head><meta
            // name="title" content="smil" /><layout>…</layout></head><body><par dur="5000ms"><img
            // src="image1.jpg" region="image" dur="5000ms" /></par></body></smil>, with no XML
            // declaration.
            var smilDoc = new XmlDocument();
            var smilSmilNode = smilDoc.CreateElement("smil");
            var smilHeadNode = smilDoc.CreateElement("head");
            var smilLayoutNode = smilDoc.CreateElement("layout");
            var smilRootLayoutNode = smilDoc.CreateElement("root-layout");
            // The image region is offset 10% from the left and top at full size, while the video
            // region sits at 0,0; both use fit meet, which scales content to fit inside the region
            // without cropping.
            var smilImgRegionNode = smilDoc.CreateElement("region");
            var smilVideoRegionNode = smilDoc.CreateElement("region");
            var smilMetaNode = smilDoc.CreateElement("meta");
            var smilBodyNode = smilDoc.CreateElement("body");

            XmlAttribute atrMetaName = smilDoc.CreateAttribute("name");
            atrMetaName.Value = "title";
            XmlAttribute atrMetaValue = smilDoc.CreateAttribute("content");
            atrMetaValue.Value = "smil";


            XmlAttribute atrROLBackgroundColor = smilDoc.CreateAttribute("backgroundColor");
            atrROLBackgroundColor.Value = "black";

            XmlAttribute atrROLWidth = smilDoc.CreateAttribute("width");
            atrROLWidth.Value = "176";

            XmlAttribute atrROLHeight = smilDoc.CreateAttribute("height");
            atrROLHeight.Value = "144";

            XmlAttribute atrImgRegionId = smilDoc.CreateAttribute("id");
            atrImgRegionId.Value = "image";

            XmlAttribute atrImgRegionWidth = smilDoc.CreateAttribute("width");
            atrImgRegionWidth.Value = "100%";

            XmlAttribute atrImgRegionHeight = smilDoc.CreateAttribute("height");
            atrImgRegionHeight.Value = "100%";

            XmlAttribute atrImgRegionLeft = smilDoc.CreateAttribute("left");
            atrImgRegionLeft.Value = "10%";

            XmlAttribute atrImgRegionTop = smilDoc.CreateAttribute("top");
            atrImgRegionTop.Value = "10%";

            XmlAttribute atrImgRegionFit = smilDoc.CreateAttribute("fit");
            atrImgRegionFit.Value = "meet";

            XmlAttribute atrVideoRegionId = smilDoc.CreateAttribute("id");
            atrVideoRegionId.Value = "video";

            XmlAttribute atrVideoRegionWidth = smilDoc.CreateAttribute("width");
            atrVideoRegionWidth.Value = "100%";

            XmlAttribute atrVideoRegionHeight = smilDoc.CreateAttribute("height");
            atrVideoRegionHeight.Value = "100%";

            XmlAttribute atrVideoRegionleft = smilDoc.CreateAttribute("left");
            atrVideoRegionleft.Value = "0";

            XmlAttribute atrVideoRegiontop = smilDoc.CreateAttribute("top");
            atrVideoRegiontop.Value = "0";

            XmlAttribute atrVideoRegionFit = smilDoc.CreateAttribute("fit");
            atrVideoRegionFit.Value = "meet";

            smilMetaNode.Attributes.Append(atrMetaName);
            smilMetaNode.Attributes.Append(atrMetaValue);
            smilRootLayoutNode.Attributes.Append(atrROLBackgroundColor);
            smilRootLayoutNode.Attributes.Append(atrROLWidth);
            smilRootLayoutNode.Attributes.Append(atrROLHeight);

            smilImgRegionNode.Attributes.Append(atrImgRegionId);
            smilImgRegionNode.Attributes.Append(atrImgRegionWidth);
            smilImgRegionNode.Attributes.Append(atrImgRegionHeight);
            smilImgRegionNode.Attributes.Append(atrImgRegionLeft);
            smilImgRegionNode.Attributes.Append(atrImgRegionTop);
            smilImgRegionNode.Attributes.Append(atrImgRegionFit);

            smilVideoRegionNode.Attributes.Append(atrVideoRegionId);
            smilVideoRegionNode.Attributes.Append(atrVideoRegionWidth);
            smilVideoRegionNode.Attributes.Append(atrVideoRegionHeight);
            smilVideoRegionNode.Attributes.Append(atrVideoRegionleft);
            smilVideoRegionNode.Attributes.Append(atrVideoRegiontop);
            smilVideoRegionNode.Attributes.Append(atrVideoRegionFit);
            //root-layout
            smilLayoutNode.AppendChild(smilRootLayoutNode);
            smilLayoutNode.AppendChild(smilImgRegionNode);
            smilLayoutNode.AppendChild(smilVideoRegionNode);

            smilHeadNode.AppendChild(smilMetaNode);
            smilHeadNode.AppendChild(smilLayoutNode);

            foreach (var item in slideList)
            {
                var smilParNode = smilDoc.CreateElement("par");

                // The par and the media element each get their own dur attribute object, because
                // an XmlAttribute has a single owner element.
                XmlAttribute atrParDuration = smilDoc.CreateAttribute("dur");
                // Duration is read as milliseconds: 5000 becomes dur="5000ms" on both elements.
                atrParDuration.Value = item.Duration.ToString() + "ms";

                XmlAttribute atrImgRegionDuration = smilDoc.CreateAttribute("dur");
                atrImgRegionDuration.Value = item.Duration.ToString() + "ms";

                XmlAttribute atrImgRegionSrc = smilDoc.CreateAttribute("src");
                atrImgRegionSrc.Value = item.FileNameSmil;

                XmlAttribute atrImgRegionRegion = smilDoc.CreateAttribute("region");
                XmlNode smilImgRegionImgNode = null;

                // Image slides become img elements in the image region and video slides become ref
                // elements in the video region; the add methods create only these two slide types.
                switch (item.slideType)
                {
                    case ESmilSlideType.Image:
                        atrImgRegionRegion.Value = "image";
                        smilImgRegionImgNode = smilDoc.CreateElement("img");
                        break;
                    case ESmilSlideType.Video:
                        atrImgRegionRegion.Value = "video";
                        smilImgRegionImgNode = smilDoc.CreateElement("ref");
                        break;
                    case ESmilSlideType.Text:
                        break;
                }

                smilImgRegionImgNode.Attributes.Append(atrImgRegionSrc);
                smilImgRegionImgNode.Attributes.Append(atrImgRegionRegion);
                smilImgRegionImgNode.Attributes.Append(atrImgRegionDuration);

                smilParNode.Attributes.Append(atrParDuration);
                smilParNode.AppendChild(smilImgRegionImgNode);

                smilBodyNode.AppendChild(smilParNode);

            }

            smilSmilNode.AppendChild(smilHeadNode);
            smilSmilNode.AppendChild(smilBodyNode);
            smilDoc.AppendChild(smilSmilNode);

            return smilDoc.OuterXml;
        }

        private string AddSlideAttachment(string fileFullPath, int slideCounter)
        {
            // The MIME type and encoding are resolved before the file is read, so an unsupported
            // extension throws before any disk access and before anything is added to the list.
            string mimeType = FindFileMimeType(fileFullPath);
            ETransferEncodingTypes encodingType = FindFileEncodingType(fileFullPath);

            // SlideCounter here equals the slideCounter argument, since both add methods pass the
            // counter they have just raised.
            ContentPart smilAttachmentData = BuildSlideContentPart(fileFullPath, mimeType, encodingType, SlideCounter);

            SmilSlideAttachment newSmilSlideAttachment = new SmilSlideAttachment()
            {
                Id = slideCounter,
                smilAttachmnetFileName = smilAttachmentData.Filename,
                EncodingType = encodingType,
                MimeType = mimeType,
                AttachmentContent = smilAttachmentData
            };

            if (slideAttachmentList == null)
            {
                slideAttachmentList = new List<SmilSlideAttachment>();
            }

            slideAttachmentList.Add(newSmilSlideAttachment);

            return smilAttachmentData.Filename;
        }

        private void DeleteSlideAttachment(int attachmentId)
        {
            SmilSlideAttachment attachmentToDelete = slideAttachmentList.FirstOrDefault(item => item.Id == attachmentId);

            if (attachmentToDelete == null)
            {
                throw new Exception("Slide not found");
            }

            slideAttachmentList.Remove(attachmentToDelete);
        }

        private ETransferEncodingTypes FindFileEncodingType(string fileFullPath)
        {
            // The extension is everything after the last dot, lowercased: C:\media\clip.MP4 gives
            // mp4. A path with no dot yields the whole path, which matches no case and throws.
            string fileExt = fileFullPath.Substring(fileFullPath.LastIndexOf('.') + 1).ToLower();

            switch (fileExt)
            {
                //an image
                case "gif":
                case "jpeg":
                case "pjpeg":
                case "jpg":
                case "jp2":
                case "wbmp":
                case "png":
                case "bmp":
                case "tiff":
                case "tif":
                case "webp":

                //a video
                case "3gp":
                case "3gpp":
                case "mp4":
                case "mpeg":
                case "mpg":
                case "h263":
                case "webm":

                    // Every listed image and video extension falls through to this return, so all
                    // attachments compile as base64 with a line break every 76 characters.
                    return ETransferEncodingTypes.Base64WithBreaks;
            }

            throw new Exception("Encoding type not found");
        }

        private ContentPart BuildSlideContentPart(string fileFullPath, string mimeType, ETransferEncodingTypes transferEncodingType, int attachmentId)
        {
            // The whole file is loaded into memory and kept in the ContentPart, so later changes
            // to the file do not affect BuildSmilText.
            byte[] fileByteArray = File.ReadAllBytes(fileFullPath);
            // fileExt keeps its original case for the attachment name, so photo.JPG added as slide
            // 1 becomes image1.JPG; the switch compares the lowercased form.
            string fileExt = fileFullPath.Substring(fileFullPath.LastIndexOf('.') + 1);
            string attachmentFilename = string.Empty;

            switch (fileExt.ToLower())
            {
                //an image
                case "gif":
                case "jpeg":
                case "pjpeg":
                case "jpg":
                case "jp2":
                case "wbmp":
                case "png":
                case "bmp":
                case "tiff":
                case "tif":
                case "webp":
                    attachmentFilename = "image" + attachmentId.ToString() + "." + fileExt;
                    break;

                //a video
                case "3gp":
                case "3gpp":
                case "mp4":
                case "mpeg":
                case "mpg":
                case "h263":
                case "webm":
                    attachmentFilename = "video" + attachmentId.ToString() + "." + fileExt;
                    break;

                default:
                    throw new Exception("file type not supported");
            }

            // For slide 2 from x.png this gives Content-Type image/png; name=image2.png,
            // Content-ID <image2.png> and filename image2.png; the initializer sets Filename to
            // the same value the constructor already stored.
            return new ContentPart(mimeType + "; name=" + attachmentFilename,
                                   attachmentFilename,
                                   transferEncodingType,
                                   fileByteArray) { Filename = attachmentFilename };
        }

        private string FindFileMimeType(string fileFullPath)
        {
            // Called with full paths and, from GetVideoMimeSubType, with bare extensions such as
            // .mpg; both work because only the text after the last dot is used.
            string fileExt = fileFullPath.Substring(fileFullPath.LastIndexOf('.') + 1);

            switch (fileExt.ToLower())
            {
                //an image
                case "gif": return "image/gif";
                case "jpeg": return "image/jpeg";
                case "pjpeg": return "image/pjpeg";
                case "jpg": return "image/jpeg";
                case "jp2": return "image/jp2";
                case "wbmp": return "image/vnd.wap.wbmp";
                case "png": return "image/png";
                case "bmp": return "image/bmp";
                case "tiff": return "image/tiff";
                case "tif": return "image/tiff";
                case "webp": return "image/webp";

                //a video
                case "3gpp": return "video/3gpp";
                case "3gp": return "video/3gpp";
                case "mp4": return "video/mp4";
                case "mpg": return "video/mpeg";
                case "mpeg": return "video/mpeg";
                case "h263": return "video/H.263";
                case "webm": return "video/webm";
            }

            throw new Exception("Mime type not found");
        }
        #endregion

        #region İmplicit Methods

        public string BuildSmilText()
        {
            // At least one slide must be added first: slideList and slideAttachmentList are null
            // until then, and iterating over them would throw.
            string smilText = createSmilText(slideList);

            if (string.IsNullOrEmpty(smilText))
            {
                return string.Empty;
            }

            // The SMIL part is added first, so Multipart.Compile names it in the type and start
            // parameters: type="application/smil"; start="<main.smil>".
            Multipart smilFormatedText = new Multipart("Smil");

            smilFormatedText.Parts.Add(new ContentPart("application/smil; name=main.smil",
                                                        "main.smil",
                                                        ETransferEncodingTypes.SevenBit,
                                                        Encoding.ASCII.GetBytes(smilText)));

            // Attachments follow in the order they were added; deleted slides are already gone
            // from this list.
            foreach (var attachmentItem in slideAttachmentList)
            {
                smilFormatedText.Parts.Add(attachmentItem.AttachmentContent);
            }

            // ToString compiles headers and body. The Multipart throws an ApplicationException
            // when the encoded body exceeds 1,024,000 characters, which with Base64 means about
            // four thirds of the file bytes, plus part headers and boundaries.
            return smilFormatedText.ToString();
        }

        public string BuildAveaMMSText()
        {
            StringBuilder aveaMMSText = new StringBuilder();

            // The output is only concatenated typ:slide fragments, with no enclosing root or
            // namespace declaration. Each file is read again from FileNameFull, so it must still
            // exist, and its current contents are sent.
            foreach (var slide in this.slideList)
            {
                byte[] bytes = File.ReadAllBytes(slide.FileNameFull);
                bool isImage = slide.slideType == ESmilSlideType.Image;
                string objectName = isImage ? "imageObject" : "videoObject";
                // Image subtypes come from the MIME table: jpg gives image/jpeg and so jpeg. Video
                // subtypes go through GetVideoMimeSubType.
                string mimeSubType = isImage ? FindFileMimeType(slide.FileNameFull).Split('/')[1] : GetVideoMimeSubType(Path.GetExtension(slide.FileNameFull));
                // Duration is written as the raw integer, without the ms suffix used in SMIL; size
                // is the byte count, the content is Base64 without line breaks, and only the file
                // name is XML-escaped.
                aveaMMSText.Append("<typ:slide duration=\"" + slide.Duration + "\">\r\n" +

                                            "                                    <typ:" + objectName + ">\r\n" +
                                                "                                        <typ:filename>" + SecurityElement.Escape(Path.GetFileName(slide.FileNameFull)) + "</typ:filename>\r\n" +
                                                "                                        <typ:size>" + bytes.Length + "</typ:size>\r\n" +
                                                "                                        <typ:binaryContent>" + Convert.ToBase64String(bytes, Base64FormattingOptions.None) + "</typ:binaryContent> \r\n" +
                                                "                                        <typ:mimeSubType>" + mimeSubType + "</typ:mimeSubType>\r\n" +
                                            "                                    </typ:" + objectName + ">\r\n" +

                                        "                                </typ:slide>");
            }

            return aveaMMSText.ToString();
        }
        private string GetVideoMimeSubType(string extension)
        {
            // Path.GetExtension keeps the dot and the original case, so only lowercase .3gp and
            // .mp4 match here. Anything else, such as .MPG, goes to FindFileMimeType, which
            // lowercases it, so video/mpeg yields mpeg; .3GP still yields 3gpp by that route.
            switch (extension)
            {
                case ".3gp":
                    return "3gpp";
                case ".mp4":
                    return "mp4";
            }

            return FindFileMimeType(extension).Split('/')[1];
        }
        #endregion
    }

    /// <summary>
    /// One slide in play order: its source path, its duration in milliseconds, the attachment
    /// filename it points to, and whether it is an image or a video.
    /// </summary>
    [Serializable]
    public class SmilSlide
    {
        public string FileNameFull { get; set; }
        public int Duration { get; set; }
        public string FileNameSmil { get; set; }
        public ESmilSlideType slideType { get; set; }
    }

    /// <summary>
    /// Attachment record keyed by the slide number the add methods return; smilAttachmnetFileName
    /// links it to SmilSlide.FileNameSmil.
    /// </summary>
    [Serializable]
    public class SmilSlideAttachment
    {
        public int Id { get; set; }
        public string smilAttachmnetFileName { get; set; }
        public string MimeType { get; set; }
        public ETransferEncodingTypes EncodingType { get; set; }
        public ContentPart AttachmentContent { get; set; }
    }
}
