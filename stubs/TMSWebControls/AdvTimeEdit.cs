// Stand-in for TMSWebControls.AdvTimeEdit: an "HH:mm" time input whose value comes back on postback.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TMSWebControls
{
    public class AdvTimeEdit : WebControl, IPostBackDataHandler
    {
        public DateTime Time
        {
            get { object t = ViewState["Time"]; return t == null ? DateTime.MinValue : (DateTime)t; }
            set { ViewState["Time"] = value; }
        }

        public int Hour { get { return Time.Hour; } }
        public int Minute { get { return Time.Minute; } }

        public bool EditorEnabled
        {
            get { object e = ViewState["EditorEnabled"]; return e == null || (bool)e; }
            set { ViewState["EditorEnabled"] = value; }
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Input; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Time.ToString("HH:mm", CultureInfo.InvariantCulture));
            if (!EditorEnabled) writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            base.AddAttributesToRender(writer);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            DateTime t;
            string valor = postCollection[postDataKey];
            if (valor == null || !DateTime.TryParseExact(valor.Trim(), new[] { "H:mm", "HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
                return false;
            DateTime nuevo = Time.Date + t.TimeOfDay;
            if (nuevo == Time) return false;
            Time = nuevo;
            return true;
        }

        public void RaisePostDataChangedEvent() { }
    }
}
