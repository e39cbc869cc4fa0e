// Stand-in for the Report.NET layout classes (Root.Reports): pages record the objects placed on them; no PDF is written.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Root.Reports
{
    public class Report
    {
        internal readonly List<Page> paginas = new List<Page>();
        public Page page_Cur;

        protected virtual void Create() { }
    }

    public class Page
    {
        public readonly int iPageNo;
        public readonly List<KeyValuePair<PointF, RepObj>> objetos = new List<KeyValuePair<PointF, RepObj>>();

        public Page(Report report)
        {
            report.paginas.Add(this);
            iPageNo = report.paginas.Count;
            report.page_Cur = this;
        }

        public void AddMM(double rX, double rY, RepObj repObj)
        {
            objetos.Add(new KeyValuePair<PointF, RepObj>(new PointF((float)rX, (float)rY), repObj));
        }

        // Centre-top placement: kept as the given point.
        public void AddCT_MM(double rCenterX, double rTopY, RepObj repObj)
        {
            AddMM(rCenterX, rTopY, repObj);
        }
    }

    public abstract class RepObj { }

    public class Container : RepObj
    {
        public double rHeightMM { get; set; }
    }

    public class RepString : RepObj
    {
        public readonly FontProp fontProp;
        public readonly string sText;

        public RepString(FontProp fontProp, string sText)
        {
            this.fontProp = fontProp;
            this.sText = sText;
        }
    }

    public class FontDef
    {
        public readonly string sFontName;
        public FontDef(Report report, string sFontName) { this.sFontName = sFontName; }
    }

    public class FontProp
    {
        public readonly FontDef fontDef;
        public readonly double rSizeMM;
        public bool bBold { get; set; }
        public double rLineFeedMM { get { return rSizeMM * 1.2; } }

        public FontProp(FontDef fontDef, double rSizeMM)
        {
            this.fontDef = fontDef;
            this.rSizeMM = rSizeMM;
        }
    }

    public class FontPropMM : FontProp
    {
        public FontPropMM(FontDef fontDef, double rSizeMM) : base(fontDef, rSizeMM) { }
    }

    public class PenProp
    {
        public readonly double rWidthMM;
        public readonly Color color;
        public PenProp(Report report, double rWidthMM, Color color) { this.rWidthMM = rWidthMM; this.color = color; }
    }

    public class TlmCellDef
    {
        public double rAlignV;
        public PenProp pp_LineBottom;
    }

    // Holds the table layout; a container is asked for through eNewContainer when the table needs one.
    public class TableLayoutManager : IDisposable
    {
        public delegate void NewContainerEventHandler(object oSender, NewContainerEventArgs ea);

        public class NewContainerEventArgs : EventArgs
        {
            public readonly Container container;
            public NewContainerEventArgs(Container container) { this.container = container; }
        }

        public readonly FontProp fontProp_Header;
        public readonly TlmCellDef headerCellDef = new TlmCellDef();
        public readonly TlmCellDef cellDef = new TlmCellDef();
        public double rContainerHeightMM { get; set; }
        public event NewContainerEventHandler eNewContainer;

        public TableLayoutManager(FontProp fontProp_Header) { this.fontProp_Header = fontProp_Header; }

        public void Dispose() { }
    }
}
