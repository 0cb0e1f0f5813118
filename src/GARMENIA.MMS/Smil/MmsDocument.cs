/*
 * Keeps an ordered list of MmsSlide objects and hands itself to a new SmilExporter for each
 * export; the list is created here and cannot be replaced.
 */
using System;
using System.Collections.Generic;

namespace GARMENIA.MMS.Smil
{
    [Serializable]
    public class MmsDocument
    {
        public MmsDocument()
        {
            Slides = new List<MmsSlide>();
        }

        public string ToSmil()
        {
            return new SmilExporter().Export(this);
        }

        public string ToAveaText()
        {
            return new SmilExporter().ExportAvea(this);

        }

        public List<MmsSlide> Slides { get; private set; }
    }
}
