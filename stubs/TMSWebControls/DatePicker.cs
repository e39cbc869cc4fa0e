// Stand-in for TMSWebControls.DatePicker: a date input whose text comes back on postback.
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TMSWebControls
{
    public class DatePicker : WebControl, IPostBackDataHandler
    {
        public delegate void CalendarDelegate(object sender, DateTime date);
        public event CalendarDelegate OnClick;

        public string EditText
        {
            get { return (string)ViewState["EditText"] ?? ""; }
            set { ViewState["EditText"] = value; }
        }

        // An empty or unreadable text is DateTime.MinValue.
        public DateTime Date
        {
            get { DateTime d; return DateTime.TryParse(EditText, out d) ? d : DateTime.MinValue; }
            set { EditText = value == DateTime.MinValue ? "" : value.ToShortDateString(); }
        }

        public int Day { get { return Date.Day; } }
        public int Month { get { return Date.Month; } }
        public int Year { get { return Date.Year; } }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Input; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, EditText);
            base.AddAttributesToRender(writer);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string valor = postCollection[postDataKey];
            if (valor == null || valor == EditText) return false;
            EditText = valor;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            if (OnClick != null) OnClick(this, Date);
        }
    }
}
