/*
 * Binds the Crystal Reports layout crPrueba.rpt, embedded under SylaLio.App_Data, to a typed
 * ReportClass. Each property returns a fixed value, and its setter discards whatever is assigned.
 */
using CrystalDecisions.CrystalReports.Engine;

namespace SylaLio.App_Data
{
    /// <summary>
    /// Reporte tipado sobre crPrueba.rpt.
    /// </summary>
    public class crPrueba : ReportClass
    {
        public crPrueba() { }
        public override string ResourceName
        {
            get { return "crPrueba.rpt"; }
            set { }
        }
        public override bool NewGenerator
        {
            get { return true; }
            set { }
        }
        public override string FullResourceName
        {
            get { return "SylaLio.App_Data.crPrueba.rpt"; }
            set { }
        }
    }
}
