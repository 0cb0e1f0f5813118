/*
 * Data for one slide: timing, a layout template, up to four media items and size fields. New
 * slides begin at zero with a five-second duration, and the other properties keep their defaults
 * until callers set them.
 */
using System;
using System.Drawing;
using System.Web.UI.WebControls;
using System.Drawing.Imaging;

using GARMENIA.App.Client.MMS.Web.UI;

namespace GARMENIA.MMS.Smil
{
    [Serializable]
    public class MmsSlide
    {
        public MmsSlide()
        {
            Begin = TimeSpan.FromSeconds(0);
            Duration = TimeSpan.FromSeconds(5);
        }

        public TimeSpan Begin { get; set; }
        public TimeSpan Duration { get; set; }
        public SlideLayoutTeamplate LayoutTemplate { get; set; }
        public MediaData Image { get; set; }
        public MediaData Sound { get; set; }
        public MediaData Text { get; set; }
        public MediaData Video { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int DataLength { get; set; }

    }
}
