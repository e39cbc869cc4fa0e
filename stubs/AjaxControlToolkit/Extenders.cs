// Stand-in for the AjaxControlToolkit extenders: server-side properties only, plus what works without the toolkit's scripts.
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public abstract class ExtenderControlBase : Control
    {
        public string TargetControlID { get; set; }
        public string BehaviorID { get; set; }
        public bool Enabled { get; set; } = true;

        protected Control BuscaControl(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return (NamingContainer != null ? NamingContainer.FindControl(id) : null) ?? (Page != null ? Page.FindControl(id) : null);
        }

        /// <summary>
        /// Writes nothing, while the toolkit's extenders output client script that attaches their
        /// behavior to the target control in the browser.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) { }
    }

    // The popup stays hidden unless Show() was called in this request.
    public class ModalPopupExtender : ExtenderControlBase
    {
        private bool mostrar;

        public string PopupControlID { get; set; }
        public string BackgroundCssClass { get; set; }
        public string OkControlID { get; set; }
        public string CancelControlID { get; set; }
        public string PopupDragHandleControlID { get; set; }
        public bool DropShadow { get; set; }

        public void Show() { mostrar = true; }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            Control popup = BuscaControl(PopupControlID);
            WebControl wc = popup as WebControl;
            if (mostrar && popup != null) popup.Visible = true;
            // Showing and hiding happen only through the display style set here on the server, so
            // a popup control that isn't a WebControl is never hidden.
            if (wc != null)
            {
                if (mostrar) wc.Style.Remove("display");
                else wc.Style["display"] = "none";
            }
        }
    }

    public class CalendarExtender : ExtenderControlBase
    {
        public string Format { get; set; }
        public string PopupButtonID { get; set; }
        public string CssClass { get; set; }
    }

    public enum MaskedEditType { None, Date, Number, Time, DateTime }

    public class MaskedEditExtender : ExtenderControlBase
    {
        public string Mask { get; set; }
        public MaskedEditType MaskType { get; set; }
        public bool ClearMaskOnLostFocus { get; set; } = true;
    }

    // The confirmation is a plain confirm() on the target button.
    public class ConfirmButtonExtender : ExtenderControlBase
    {
        public string ConfirmText { get; set; }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            WebControl boton = BuscaControl(TargetControlID) as WebControl;
            if (!Enabled || boton == null || string.IsNullOrEmpty(ConfirmText)) return;
            string confirma = "if(!confirm('" + HttpUtility.JavaScriptStringEncode(ConfirmText) + "'))return false;";
            string previo = boton.Attributes["onclick"] ?? "";
            if (!previo.StartsWith(confirma)) boton.Attributes["onclick"] = confirma + previo;
        }
    }

    public class ToolkitScriptManager : ScriptManager { }
}
