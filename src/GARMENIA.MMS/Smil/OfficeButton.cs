/*
 * Image button that shows a slide layout choice. Its picture is picked at render time from the
 * layout template and the selection state, both kept in ViewState so they survive postbacks.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

namespace GARMENIA.MMS.Smil
{
    public class OfficeButton : ImageButton
    {
        public OfficeButton()
        {
            
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            StringBuilder sb = new StringBuilder("~/images/mmseditor/outlook/");
            // The file name is the template's integer value plus _s when selected: a selected
            // template with value 2 renders 2_s.png, and an unselected one renders 2.png.
            sb.AppendFormat("{0}{1}.png", (int)LayoutTemplate, (Selected) ? "_s" : "");
            ImageUrl = ResolveClientUrl(sb.ToString());
            base.Render(writer);
        }

        public SlideLayoutTeamplate LayoutTemplate
        {
            get
            {
                object o = ViewState["LayoutTemplate"];
                if (o == null) return SlideLayoutTeamplate.HorizontalSplitImageAtTop;
                return (SlideLayoutTeamplate)o;
            }
            set
            {
                ViewState["LayoutTemplate"] = value;
            }
        }
        public bool Selected
        {
            get
            {
                object o = ViewState["Selected"];
                if (o == null) return false;
                return (bool)o;
            }
            set
            {
                ViewState["Selected"] = value;
            }
        }
    }
}
