/*
 * Binds a Crystal Reports layout embedded as a resource to a typed report class. It exposes the
 * layout's ten sections and six parameter fields by fixed position. A cacheable component builds
 * fresh instances of this report for viewers. The getters only index into the loaded definition,
 * so their positions must follow the order of sections and parameters in the embedded report file.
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
    public class FH_MetricaConcentradoResumido : ReportClass
    {
        public FH_MetricaConcentradoResumido() { }

        /// <summary>
        /// The base report class uses this name, with FullResourceName, to find the embedded
        /// layout. The setter is empty, so any assignment is discarded and the name cannot change
        /// at run time.
        /// </summary>
        public override string ResourceName
        {
            get { return "FH_MetricaConcentradoResumido.rpt"; }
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

        /// <summary>
        /// Namespace-qualified resource name that must match the manifest name under which the
        /// report file is embedded in the assembly, or the layout cannot be found.
        /// </summary>
        public override string FullResourceName
        {
            get { return "SylaLio.FH_MetricaConcentradoResumido.rpt"; }
            set { }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section ReportHeaderSection1
        {
            // Sections are fetched by position, not by name: index 0 here, then 1 through 9 below.
            // If sections are added or reordered in the report file, each of these getters returns
            // a different section than its name says.
            get { return this.ReportDefinition.Sections[0]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section PageHeaderSection1
        {
            get { return this.ReportDefinition.Sections[1]; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section PageHeaderSection3
        {
            get { return this.ReportDefinition.Sections[2]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection1
        {
            get { return this.ReportDefinition.Sections[3]; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection2
        {
            get { return this.ReportDefinition.Sections[4]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section DetailSection1
        {
            get { return this.ReportDefinition.Sections[5]; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection2
        {
            get { return this.ReportDefinition.Sections[6]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection1
        {
            get { return this.ReportDefinition.Sections[7]; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section ReportFooterSection1
        {
            get { return this.ReportDefinition.Sections[8]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.CrystalReports.Engine.Section PageFooterSection1
        {
            get { return this.ReportDefinition.Sections[9]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.Shared.IParameterField Parameter_persona
        {
            // Parameters are likewise read by position 0 to 5. Persona, start date, end date,
            // tipo, procedimiento and status must stay in that order in the report's parameter
            // list for callers that set values through these properties.
            get { return this.DataDefinition.ParameterFields[0]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.Shared.IParameterField Parameter_fechaInicio
        {
            get { return this.DataDefinition.ParameterFields[1]; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_fechaTermino
        {
            get { return this.DataDefinition.ParameterFields[2]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.Shared.IParameterField Parameter_tipo
        {
            get { return this.DataDefinition.ParameterFields[3]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.Shared.IParameterField Parameter_procedimiento
        {
            get { return this.DataDefinition.ParameterFields[4]; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CrystalDecisions.Shared.IParameterField Parameter_status
        {
            get { return this.DataDefinition.ParameterFields[5]; }
        }

    }

    /// <summary>
    /// Caching wrapper a report viewer can use instead of the report class itself. CreateReport
    /// supplies new instances, and the properties below control whether and for how long they are
    /// cached.
    /// </summary>
    [ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
    public class CachedFH_MetricaConcentradoResumido : Component, ICachedReport
    {
        public CachedFH_MetricaConcentradoResumido() { }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool IsCacheable
        {
            // Always true, with a setter that ignores assignments, so every instance of this
            // wrapper offers its report for caching.
            get { return true; }
            set { }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool ShareDBLogonInfo
        {
            // Fixed at false, so cached reports do not share database logon information.
            get { return false; }
            set { }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual TimeSpan CacheTimeOut
        {
            // Cache lifetime is the library's default constant; assigning another value has no
            // effect.
            get { return CachedReportConstants.DEFAULT_TIMEOUT; }
            set { }
        }
        public virtual ReportDocument CreateReport()
        {
            FH_MetricaConcentradoResumido rpt = new FH_MetricaConcentradoResumido();
            // Copying this component's Site onto the new report places it in the same container as
            // the wrapper, if there is one.
            rpt.Site = this.Site;
            return rpt;
        }
        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // Returns null, so no customized cache key is supplied for any request.
            String key = null;
            return key;
        }
    }
}
