/*
 * Typed Crystal Reports class for the embedded layout SylaLio.FH_FacturaTaltedex.rpt.
 * ResourceName, FullResourceName and NewGenerator always return the constants below, and assigning
 * to them has no effect.
 */
using CrystalDecisions.CrystalReports.Engine;

namespace SylaLio
{
    /// <summary>
    /// Reporte tipado sobre FH_FacturaTaltedex.rpt.
    /// </summary>
    public class FH_FacturaTaltedex : ReportClass
    {
        public FH_FacturaTaltedex() { }
        public override string ResourceName
        {
            get { return "FH_FacturaTaltedex.rpt"; }
            set { }
        }
        public override bool NewGenerator
        {
            get { return true; }
            set { }
        }
        public override string FullResourceName
        {
            get { return "SylaLio.FH_FacturaTaltedex.rpt"; }
            set { }
        }
    }
}
