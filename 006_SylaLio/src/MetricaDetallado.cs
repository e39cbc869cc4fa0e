/*
 * Typed report class that ties MetricaDetallado to the embedded Crystal Reports layout
 * SylaLio.MetricaDetallado.rpt. Its getters are constant and its setters ignore their value.
 */
using CrystalDecisions.CrystalReports.Engine;

namespace SylaLio
{
    /// <summary>
    /// Reporte tipado sobre MetricaDetallado.rpt.
    /// </summary>
    public class MetricaDetallado : ReportClass
    {
        public MetricaDetallado() { }
        public override string ResourceName
        {
            get { return "MetricaDetallado.rpt"; }
            set { }
        }
        public override bool NewGenerator
        {
            get { return true; }
            set { }
        }
        public override string FullResourceName
        {
            get { return "SylaLio.MetricaDetallado.rpt"; }
            set { }
        }
    }
}
