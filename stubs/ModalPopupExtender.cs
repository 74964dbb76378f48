// Stand-in for AjaxControlToolkit's ModalPopupExtender, which NuGet does not serve here: only the
// members the page uses. A click on the target control shows the popup panel in the browser, and
// Show() shows it in the response that follows only.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : Control
    {
        private bool shown;

        public string TargetControlID { get; set; }

        public string PopupControlID { get; set; }

        public void Show()
        {
            shown = true;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string popup = NamingContainer.FindControl(PopupControlID).ClientID;
            writer.Write("<script type=\"text/javascript\">(function(){var p=document.getElementById('" + popup + "');");
            if (!string.IsNullOrEmpty(TargetControlID))
            {
                string target = NamingContainer.FindControl(TargetControlID).ClientID;
                writer.Write("document.getElementById('" + target + "').onclick=function(){p.style.display='block';return false;};");
            }
            if (shown)
            {
                writer.Write("p.style.display='block';");
            }
            writer.Write("})();</script>");
        }
    }
}
