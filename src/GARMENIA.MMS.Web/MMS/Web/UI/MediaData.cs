/*
 * Serializable container that pairs raw media bytes with a MIME type, a file name and an integer
 * slide index; it has no behavior.
 */
using System;

namespace GARMENIA.App.Client.MMS.Web.UI
{
    [Serializable]
    public class MediaData
    {
        public String MimeType { get; set; }
        
        public Byte[] Data { get; set; }

        public Int32 SlideIndex { get; set; }

        public String FileName { get; set; }
    }
}
