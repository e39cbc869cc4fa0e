/*
 * Wraps the embedded Crystal Reports definition FH_Manifiesto.rpt as a typed report class and
 * pairs it with a component that hands that report out for caching. FH_Manifiesto reaches the
 * report's sections and its first parameter field by fixed positions in the loaded definition, so
 * those properties depend on the base class having loaded the resource named by ResourceName.
 * CachedFH_Manifiesto builds a new FH_Manifiesto on each CreateReport call. It reports fixed cache
 * settings: cacheable, the library's default timeout, no shared logon information and no custom
 * key.
 */
namespace SylaLio
{
    using System;
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.ReportSource;
    using CrystalDecisions.Shared;
    using System.ComponentModel;
    using System.Drawing;

    public class FH_Manifiesto : ReportClass
    {
        // Methods
        public FH_Manifiesto()
        {
        }

        // Properties
        public override bool NewGenerator
        {
            get
            {
                // The getter returns true whatever is assigned, because the setter discards its
                // value.
                return true;
            }
            set
            {
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IParameterField Parameter_Manifiesto
        {
            get
            {
                // Reads the parameter field at position 0, so adding or reordering parameters in
                // the .rpt changes which field this returns.
                return base.DataDefinition.ParameterFields[0];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section DetailSection1
        {
            get
            {
                // Sections are read by position: 0 report header, 1 page header, 2 detail, 3
                // report footer, 4 page footer. Reordering sections in the .rpt shifts what each
                // of these properties returns.
                return base.ReportDefinition.Sections[2];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageFooterSection1
        {
            get
            {
                return base.ReportDefinition.Sections[4];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section PageHeaderSection1
        {
            get
            {
                return base.ReportDefinition.Sections[1];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section ReportFooterSection1
        {
            get
            {
                return base.ReportDefinition.Sections[3];
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section ReportHeaderSection1
        {
            get
            {
                return base.ReportDefinition.Sections[0];
            }
        }

        public override string FullResourceName
        {
            get
            {
                // The namespace-qualified name that locates the embedded .rpt, so it must stay in
                // step with where the file is embedded in the assembly.
                return "SylaLio.FH_Manifiesto.rpt";
            }
            // The empty setter ignores assignments, so both resource names stay fixed at run time.
            set
            {
            }
        }

        public override string ResourceName
        {
            get
            {
                return "FH_Manifiesto.rpt";
            }
            set
            {
            }
        }
    }

    [ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
    public class CachedFH_Manifiesto : Component, ICachedReport
    {
        // Methods
        public CachedFH_Manifiesto()
        {
        }

        public virtual ReportDocument CreateReport()
        {
            // Creates a new report object for every call instead of reusing one instance.
            FH_Manifiesto component = new FH_Manifiesto();
            // Passes this component's Site on to the report, so the report belongs to the same
            // container.
            component.Site = base.Site;
            return component;
        }

        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // Returns null, so no request-specific cache key is supplied.
            string str = null;
            return str;
        }

        // Properties
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual TimeSpan CacheTimeOut
        {
            get
            {
                // The timeout comes from the library constant. As with IsCacheable and
                // ShareDBLogonInfo below, the empty setter discards any assigned value.
                return CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set
            {
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
    }
}
