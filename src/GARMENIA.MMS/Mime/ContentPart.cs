/*
 * Holds one leaf MIME part, raw bytes plus a header dictionary, and turns it into text using a
 * chosen transfer encoding. The constructors chain, so every overload gets a Content-ID built from
 * the filename and one blank line after the headers; the longer overloads add Content-Type, the
 * encoding and the bytes. Compile first encodes the body through CompileBody, then writes the
 * stored headers, a Content-Transfer-Encoding line for the same encoding, Content-Disposition, a
 * Content-Length taken from the encoded text, and finally the body. Multipart nests these parts by
 * calling Compile on each one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using GARMENIA.MMS.Enums;
using GARMENIA.MMS.Smil.Codecs;
using GARMENIA.MMS.Utils;

namespace GARMENIA.MMS.Mime
{
    public class ContentPart : BasePart
    {
        protected ETransferEncodingTypes m_TransferEncoding;
        protected Dictionary<string, string> m_Headers;
        protected int m_LinesAfterHeaders;
        protected byte[] m_Content;
        protected string m_Filename;

        public override EMultipartTypes MultipartType
        {
            get { return EMultipartTypes.None; }
        }

        public override Dictionary<string, string> Headers
        {
            get { return m_Headers; }
            set { m_Headers = value; }
        }

        public override int LinesAfterHeaders
        {
            get { return m_LinesAfterHeaders; }
            set { m_LinesAfterHeaders = value; }
        }
        public ETransferEncodingTypes TransferEncoding
        {
            get { return m_TransferEncoding; }
            set { m_TransferEncoding = value; }
        }
        public byte[] Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }
        public string Filename
        {
            get { return m_Filename; }
            set { m_Filename = value; }
        }

        public ContentPart(string filename)
        {
            m_Filename = filename;

            // A null or empty filename is replaced by 15 random capital letters, so Content-ID and
            // Content-Disposition always get a name; setting Filename later does not rewrite the
            // Content-ID header already stored here.
            if (string.IsNullOrEmpty(m_Filename))
            {
                m_Filename = RandomUtils.RandomString(15);
            }

            m_Headers = new Dictionary<string, string>() { { "Content-ID", "<" + m_Filename + ">" } };
            // One extra AppendLine after the last header line produces the empty line that ends
            // the header block.
            m_LinesAfterHeaders = 1;
        }

        public ContentPart(string contentType, string filename)
            : this(filename)
        {
            // Dictionary.Add throws on a duplicate key; only Content-ID exists at this point, so
            // this is the first Content-Type.
            m_Headers.Add("Content-Type", contentType);
        }
        public ContentPart(string contentType, string filename, ETransferEncodingTypes transferEncoding)
            : this(contentType, filename)
        {
            m_TransferEncoding = transferEncoding;
        }
        public ContentPart(string contentType, string filename, ETransferEncodingTypes transferEncoding, Encoding encoding, string content)
            : this(contentType, filename, transferEncoding)
        {
            m_Content = encoding.GetBytes(content);
        }
        public ContentPart(string contentType, string filename, ETransferEncodingTypes transferEncoding, byte[] content)
            : this(contentType, filename, transferEncoding)
        {
            m_Content = content;
        }

        public string CompileBody()
        {
            string body;

            // Every branch reads Content, so Content must be set before compiling; the Base64,
            // 7-bit and default branches throw on null. The default branch covers any encoding
            // value not listed and decodes with the platform default code page.
            switch (TransferEncoding)
            {
                case ETransferEncodingTypes.Base64:
                    // Three bytes give four Base64 characters, so a 3-byte body compiles to a
                    // 4-character string; the WithBreaks variant below inserts a line break every
                    // 76 characters.
                    body = Convert.ToBase64String(Content, Base64FormattingOptions.None);
                    break;

                case ETransferEncodingTypes.Base64WithBreaks:
                    body = Convert.ToBase64String(Content, Base64FormattingOptions.InsertLineBreaks);
                    break;

                case ETransferEncodingTypes.SevenBit:
                    // ASCII decoding turns each byte above 0x7F into a question mark.
                    body = Encoding.ASCII.GetString(Content);
                    break;

                case ETransferEncodingTypes.QuotedPrintable:
                    body = new QuotedPrintable().Encode(Content);
                    break;

                default:
                    body = Encoding.Default.GetString(Content);
                    break;
            }

            return body;
        }
        public override string Compile(bool headers, bool content)
        {
            StringBuilder results = new StringBuilder();

            // The body is built even when only headers are requested, because Content-Length needs
            // its length.
            string body = CompileBody();

            if (headers)
            {
                foreach (KeyValuePair<string, string> item in Headers)
                {
                    results.Append(item.Key);
                    results.Append(": ");
                    results.AppendLine(item.Value);
                }

                // This switch must stay in step with the one in CompileBody, so that the declared
                // encoding matches the body actually written.
                switch (TransferEncoding)
                {
                    case ETransferEncodingTypes.SevenBit:
                        results.AppendLine("Content-Transfer-Encoding: 7bit");
                        break;

                    case ETransferEncodingTypes.QuotedPrintable:
                        results.AppendLine("Content-Transfer-Encoding: quoted-printable");
                        break;

                    case ETransferEncodingTypes.Base64:
                    case ETransferEncodingTypes.Base64WithBreaks:
                        results.AppendLine("Content-Transfer-Encoding: base64");
                        break;

                    default:
                        results.AppendLine("Content-Transfer-Encoding: 8bit");
                        break;
                }

                if (!string.IsNullOrEmpty(Filename))
                {
                    results.AppendLine("Content-Disposition: attachment; filename=" + Filename);
                }
                
                // Length counts characters of the encoded text, not raw bytes: the 3-byte Base64
                // example above is reported as Content-Length: 4.
                results.AppendLine("Content-Length: " + body.Length);

                for (int i = 0; i < LinesAfterHeaders; i++)
                {
                    results.AppendLine();
                }
            }

            // With headers false and content true, only the encoded body is returned.
            if (content)
            {
                results.Append(body);
            }

            return results.ToString();
        }
        /// <summary>
        /// Replaces Content with the whole file; headers and filename stay as the constructor set
        /// them.
        /// </summary>
        public void LoadFromFile(string path)
        {
            Content = File.ReadAllBytes(path);
        }

        public override string ToString()
        {
            return Compile(true, true);
        }

    }
}
