// Stand-in for UNLV.IAP.WebControls.DropDownCheckList: a list of check boxes with multi-select postback.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace UNLV.IAP.WebControls
{
    public class DropDownCheckList : ListControl, IPostBackDataHandler
    {
        public string SelectedValuesToString()
        {
            List<string> valores = new List<string>();
            foreach (ListItem item in Items)
                if (item.Selected) valores.Add(item.Value);
            return string.Join(",", valores);
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null && Enabled) Page.RegisterRequiresPostBack(this);
        }

        /// <summary>
        /// Draws every item as an always-visible labelled check box, without the drop-down box and
        /// the client script of the control it imitates.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, i.ToString());
                if (Items[i].Selected) writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                if (AutoPostBack && Page != null) writer.AddAttribute(HtmlTextWriterAttribute.Onclick, Page.ClientScript.GetPostBackEventReference(this, ""));
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.WriteEncodedText(Items[i].Text);
                writer.RenderEndTag();
                writer.WriteBreak();
            }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (!Enabled) return false;
            List<string> marcados = new List<string>(postCollection.GetValues(postDataKey) ?? new string[0]);
            bool cambio = false;
            for (int i = 0; i < Items.Count; i++)
            {
                bool sel = marcados.Contains(i.ToString());
                if (Items[i].Selected != sel) { Items[i].Selected = sel; cambio = true; }
            }
            return cambio;
        }

        public void RaisePostDataChangedEvent()
        {
            OnSelectedIndexChanged(EventArgs.Empty);
        }
    }
}
