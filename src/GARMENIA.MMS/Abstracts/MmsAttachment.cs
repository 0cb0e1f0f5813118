/*
 * Plain holder for one MMS attachment's file name, MIME type, transfer encoding and bytes, read by
 * MmsMessage.Compile.
 */
using GARMENIA.MMS.Enums;

namespace GARMENIA
{
    public class MmsAttachment
    {
        public string Filename { get; set; }

        public string Mimetype { get; set; }

        public ETransferEncodingTypes EncodingType { get; set; }

        public byte[] Data { get; set; }
    }
}
