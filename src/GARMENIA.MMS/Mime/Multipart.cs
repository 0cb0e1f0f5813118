/*
 * Builds a multipart/related MIME container from a list of parts. CompileBody wraps each part's
 * full compiled text between boundary lines. Compile writes the stored headers, a Content-Type
 * that names the boundary and copies the first part's type and Content-ID as its type and start
 * parameters, an optional Content-Disposition and a Content-Length, then the body. The first entry
 * in Parts therefore acts as the root of the message. Parts may themselves be Multipart instances,
 * since only IPart.Compile is called on them.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GARMENIA.MMS.Mime
{
    using System.Linq;

    using GARMENIA.MMS.Enums;

    /// <summary>
    /// Multipart message
    /// </summary>
    public class Multipart : BasePart
    {
        protected string m_BoundaryName;
        protected Dictionary<string, string> m_Headers;
        protected int m_LinesAfterHeaders;
        protected List<IPart> m_Parts;
        protected string m_Filename;

        public override EMultipartTypes MultipartType
        {
            get { return EMultipartTypes.Related; }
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
        public string BoundaryName
        {
            get { return m_BoundaryName; }
            set { m_BoundaryName = value; }
        }
        public List<IPart> Parts
        {
            get { return m_Parts; }
            set { m_Parts = value; }
        }
        public string Filename
        {
            get { return m_Filename; }
            set { m_Filename = value; }
        }

        public Multipart()
            : this("Default", null)
        {
        }

        public Multipart(string boundaryName)
            : this(boundaryName, null)
        {
        }

        public Multipart(string boundaryName, string filename)
        {
            m_BoundaryName = boundaryName;
            // Headers start empty: the Content-Type line is generated by Compile from the parts
            // and is not stored here.
            m_Headers = new Dictionary<string, string>();
            m_LinesAfterHeaders = 1;
            m_Parts = new List<IPart>();
            m_Filename = filename;
        }

        public string CompileBody()
        {
            StringBuilder builder = new StringBuilder();

            // For boundary Smil and two parts the text is --Smil, part one, --Smil, part two, then
            // --Smil-- with no trailing newline; AppendLine puts a newline after each compiled
            // part.
            foreach (IPart part in Parts)
            {
                builder.Append("--");
                builder.AppendLine(BoundaryName);
                builder.AppendLine(part.Compile(true, true));
            }
            builder.Append("--");
            builder.Append(BoundaryName);
            builder.Append("--");

            return builder.ToString();
        }
        public override string Compile(bool headers, bool content)
        {
            StringBuilder results = new StringBuilder();

            string body = CompileBody();

            if (headers)
            {
                foreach (KeyValuePair<string, string> item in Headers)
                {
                    results.Append(item.Key);
                    results.Append(": ");
                    results.AppendLine(item.Value);
                }

                // With no parts there is no Content-Type line at all, and the body holds only the
                // closing boundary.
                if (Parts.Count > 0)
                {
                    IPart firstPart = Parts[0];

                    results.Append("Content-Type: multipart/related; boundary=\"");
                    results.Append(BoundaryName);
                    results.Append("\"");

                    // Example: a first part with Content-Type application/smil; name=main.smil and
                    // Content-ID <main.smil> yields boundary="Smil"; type="application/smil";
                    // start="<main.smil>", because Split keeps only the text before the first
                    // semicolon.
                    if (firstPart.Headers.ContainsKey("Content-Type"))
                    {
                        results.Append("; type=\"");
                        results.Append(firstPart.Headers["Content-Type"].Split(';')[0]);
                        results.Append("\"");
                    }
                    if (firstPart.Headers.ContainsKey("Content-ID"))
                    {
                        results.Append("; start=\"");
                        results.Append(firstPart.Headers["Content-ID"]);
                        results.Append("\"");
                    }

                    results.AppendLine();
                }

                if (!string.IsNullOrEmpty(Filename))
                {
                    results.AppendLine("Content-Disposition: attachment; filename=" + Filename);
                }

                results.AppendLine("Content-Length: " + body.Length);

                // The size check runs only when headers are compiled. It applies to the character
                // count of the whole body, boundaries included; above 1,024,000 characters nothing
                // is returned and the ApplicationException propagates to the caller.
                if (body.Length > 1024000)
                {
                    throw new ApplicationException("Mesaj Çok Büyük. Bir MMS Toplam 1 MB olabilir. Ortalama 25 sn. lik Bir Video Süresine Karşılık Gelir...");
                }

                for (int i = 0; i < LinesAfterHeaders; i++)
                {
                    results.AppendLine();
                }
            }

            if (content)
            {
                results.Append(body);
            }

            return results.ToString();
        }

        public override string ToString()
        {
            return Compile(true, true);
        }
    }
}
