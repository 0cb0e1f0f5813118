/*
 * Abstract base for MIME parts: each subclass supplies headers, a count of blank lines to follow
 * them, and Compile, which turns the part into text; Dispose here releases nothing.
 */
using System;
using System.Collections.Generic;
using GARMENIA.MMS.Enums;

namespace GARMENIA.MMS.Mime
{
    [Serializable]
    public abstract class BasePart : IPart, IDisposable
    {
        public abstract EMultipartTypes MultipartType { get; }
        public abstract Dictionary<string, string> Headers { get; set; }
        public abstract int LinesAfterHeaders { get; set; }

        public abstract string Compile(bool headers, bool content);

        protected virtual void Dispose(bool disposing)
        {

        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
    }
}
