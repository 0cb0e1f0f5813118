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
            SmilExporter exporter = new SmilExporter();
            string text = exporter.Export(this);
            return text;
        }

        public string ToAveaText()
        {
            SmilExporter exporter = new SmilExporter();
            string text = exporter.ExportAvea(this);
            return text;

        }

        public List<MmsSlide> Slides { get; private set; }
    }
}
