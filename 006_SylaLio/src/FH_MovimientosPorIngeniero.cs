/*
 * Binds an embedded Crystal Reports layout to a typed report class with seven sections and three
 * parameter fields reached by position. A cacheable component creates a new report instance
 * whenever asked. Both the resource names and the positional indexes must agree with the embedded
 * report file, since the getters do nothing but index into the loaded definition.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;
using CrystalDecisions.Web;
using CrystalDecisions.CrystalReports;
using CrystalDecisions.CrystalReports.Engine;

namespace SylaLio
{
    public class FH_MovimientosPorIngeniero : ReportClass
    {
        public FH_MovimientosPorIngeniero() { }

        /// <summary>
        /// Together with FullResourceName this locates the embedded layout. The setter is empty, so
        /// the value stays fixed.
        /// </summary>
        public override string ResourceName
        {
            get { return "FH_MovimientosPorIngeniero.rpt"; }
            set { }
        }

        public override bool NewGenerator
        {
            get
            {
                return true;
            }
            set { }
        }

        public override string FullResourceName
        {
            // Must equal the assembly manifest name of the embedded report file, including the
            // namespace prefix.
            get { return "SylaLio.FH_MovimientosPorIngeniero.rpt"; }
            set { }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section ReportHeaderSection1
        {
            // Indexes 0 to 6 follow the layout's section order. With only one group level, the
            // detail sits at index 3, between its group header and footer. Adding or moving a
            // section in the designer shifts every index after it.
            get { return this.ReportDefinition.Sections[0]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section PageHeaderSection1
        {
            get { return this.ReportDefinition.Sections[1]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection2
        {
            get { return this.ReportDefinition.Sections[2]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section DetailSection1
        {
            get { return this.ReportDefinition.Sections[3]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection2
        {
            get { return this.ReportDefinition.Sections[4]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section ReportFooterSection1
        {
            get { return this.ReportDefinition.Sections[5]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section PageFooterSection1
        {
            get { return this.ReportDefinition.Sections[6]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.Shared.IParameterField Parameter_Ingeniero
        {
            // Parameter fields are read by position: engineer at 0, start date at 1, end date at
            // 2. Callers that set values through these names depend on that order in the report's
            // parameter list.
            get { return this.DataDefinition.ParameterFields[0]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.Shared.IParameterField Parameter_FechaInicio
        {
            get { return this.DataDefinition.ParameterFields[1]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.Shared.IParameterField Parameter_FechaTermino
        {
            get { return this.DataDefinition.ParameterFields[2]; }
        }

    }

    /// <summary>
    /// Cache wrapper for report viewers. It reports itself as cacheable with the default timeout,
    /// does not share database logon info, and builds a new report each time CreateReport is
    /// called.
    /// </summary>
    [ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
    public class CachedFH_MovimientosPorIngeniero : Component, ICachedReport
    {
        public CachedFH_MovimientosPorIngeniero() { }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool IsCacheable
        {
            get { return true; }
            set { }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo
        {
            get { return false; }
            set { }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual TimeSpan CacheTimeOut
        {
            get { return CachedReportConstants.DEFAULT_TIMEOUT; }
            set { }
        }
        public virtual ReportDocument CreateReport()
        {
            FH_MovimientosPorIngeniero rpt = new FH_MovimientosPorIngeniero();
            // The new report takes this component's Site, so it lives in the same container as the
            // wrapper.
            rpt.Site = this.Site;
            return rpt;
        }
        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // Returning null means no customized key is given for any request context.
            String key = null;
            return key;
        }
    }
}
