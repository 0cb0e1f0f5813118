/*
 * MMS message whose body is assembled from a SMIL document plus file attachments. AddAttachment
 * stores raw bytes, given directly or read from disk. Compile, which SendMessage calls before
 * posting, wraps the SMIL and each attachment as content parts of a multipart and stores the
 * rendered text in Message.
 */
using System.Collections.Generic;
using System.IO;
using GARMENIA.MMS.Enums;
using GARMENIA.MMS.Mime;

namespace GARMENIA
{
    public class MmsMessage : MessageAbstract<MmsMessage>
    {
        protected List<MmsAttachment> m_Attachments;

        public override string MessageType { get { return "Mms"; } }

        public override string Message { get; set; }

        public override int Length { get { return Message == null ? 0 : Message.Length; } }

        public string Smil { get; set; }

        public List<MmsAttachment> Attachments
        {
            get { return m_Attachments; }
            set { m_Attachments = value; }
        }

        public MmsMessage()
        {
            m_Attachments = new List<MmsAttachment>();
        }

        public void AddAttachment(string filename, string mimetype, ETransferEncodingTypes encodingType, byte[] data)
        {
            Attachments.Add(new MmsAttachment
            {
                Filename = filename,
                Mimetype = mimetype,
                EncodingType = encodingType,
                Data = data
            });
        }

        public void AddAttachment(string filepath, string mimetype, ETransferEncodingTypes encodingType)
        {
            // FileInfo.Name drops the directory, so "media/a.jpg" is stored as "a.jpg"; the whole
            // file is read into memory.
            AddAttachment(new FileInfo(filepath).Name, mimetype, encodingType, File.ReadAllBytes(filepath));
        }

        public override void Compile()
        {
            // Without Smil, Message is left as the caller set it and sent unchanged.
            if (Smil == null) return;

            #region #MessageBuilding

            var smil = new Multipart("Smil");
            // The SMIL part always comes first, named main.smil and Base64-encoded from UTF-8
            // bytes.
            smil.Parts.Add(new ContentPart("application/smil; name=main.smil; charset=utf-8", "main.smil", ETransferEncodingTypes.Base64, System.Text.Encoding.UTF8.GetBytes(Smil)));
            foreach (var attachment in Attachments)
            {
                // Content type gets the file name appended, for example "image/jpeg" and "a.jpg"
                // become "image/jpeg; name=a.jpg"; parts follow the list order.
                smil.Parts.Add(new ContentPart(attachment.Mimetype + "; name=" + attachment.Filename, attachment.Filename, attachment.EncodingType, attachment.Data));
            }
            // Message is overwritten on every call, so compiling twice rebuilds it from the
            // current Smil and attachments.
            Message = smil.ToString();

            #endregion
        }
    }
}
