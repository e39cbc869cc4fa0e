// Stand-in for the blong WebChart pie-chart control: renders its items as a plain HTML table.
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace blong.WebControls
{
    public class WebChartItem
    {
        public WebChartItem(string text, int value, bool explode)
        {
            Text = text;
            Value = value;
            Explode = explode;
        }

        public string Text { get; set; }
        public int Value { get; set; }
        public bool Explode { get; set; }
    }

    public class WebChartItems : List<WebChartItem> { }

    public class WebChart : WebControl
    {
        public enum ChartType { Pie }
        public enum PieDiameter { Small, Medium }
        public enum PieThickness { Medium }
        public enum ChartFormat { Design3 }

        public string Title { get; set; }
        public ChartType Type { get; set; }
        public PieDiameter Diameter { get; set; }
        public PieThickness Thickness { get; set; }
        public ChartFormat Format { get; set; }
        public bool ShowLegend { get; set; }
        public bool ShowValues { get; set; }
        public int ExplodeOffset { get; set; }
        public int Rotate { get; set; }
        public Color ColorPrimary { get; set; } = Color.Blue;
        public Color ColorAlternate { get; set; } = Color.LightBlue;
        public WebChartItems WebChartItems { get; } = new WebChartItems();

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Table; } }

        /// <summary>
        /// Only Title, ShowLegend, ShowValues and the two colours matter here; Type, Diameter,
        /// Thickness, Format, ExplodeOffset, Rotate and each item's Explode are kept but never
        /// read, where the real control draws its pie with them. Shares are value over total with
        /// one decimal, 0% when the total is 0.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            int total = 0;
            foreach (WebChartItem item in WebChartItems) total += item.Value;
            writer.RenderBeginTag(HtmlTextWriterTag.Caption);
            writer.WriteEncodedText(Title ?? "");
            writer.RenderEndTag();
            for (int i = 0; i < WebChartItems.Count; i++)
            {
                WebChartItem item = WebChartItems[i];
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                if (ShowLegend)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, ColorTranslator.ToHtml(i % 2 == 0 ? ColorPrimary : ColorAlternate));
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write("&nbsp;&nbsp;");
                    writer.RenderEndTag();
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.WriteEncodedText(item.Text);
                writer.RenderEndTag();
                if (ShowValues)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(item.Value);
                    writer.RenderEndTag();
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.Write(total == 0 ? "0%" : (100.0 * item.Value / total).ToString("0.#") + "%");
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
        }
    }
}
