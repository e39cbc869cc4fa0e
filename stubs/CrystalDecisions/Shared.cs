// Stand-in for CrystalDecisions.Shared: logon, parameter and export types of the Crystal Reports runtime.
using System.Collections.Generic;

namespace CrystalDecisions.Shared
{
    /// <summary>
    /// Holds only a few of the runtime's export formats; others that the runtime has, such as
    /// character-separated values or plain text, do not exist here.
    /// </summary>
    public enum ExportFormatType { NoFormat, Excel, PortableDocFormat, RichText, WordForWindows }
    public enum ParameterValueKind { NumberParameter, DateTimeParameter }
    public enum DiscreteOrRangeKind { DiscreteValue, RangeValue }
    public enum ReportObjectKind { SubreportObject }

    public interface IParameterField
    {
        string ParameterFieldName { get; }
    }

    public class ConnectionInfo
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
    }

    public class TableLogOnInfo
    {
        public ConnectionInfo ConnectionInfo { get; set; } = new ConnectionInfo();
        public string TableName { get; set; }
        public string ReportName { get; set; }
    }

    public class TableLogOnInfos : List<TableLogOnInfo> { }

    public abstract class ParameterValue { }

    public class ParameterDiscreteValue : ParameterValue
    {
        public object Value { get; set; }
        public override string ToString() { return Value == null ? "" : Value.ToString(); }
    }

    public class ParameterValues : List<ParameterValue> { }

    public class ParameterField
    {
        public string Name { get; set; }
        public ParameterValues CurrentValues { get; set; } = new ParameterValues();
        public ParameterValueKind ParameterValueType { get; set; }
    }

    // The report's own parameter list is not known here, so a position asked for is made on demand.
    public class ParameterFields : List<ParameterField>
    {
        public new ParameterField this[int index]
        {
            get { while (Count <= index) Add(new ParameterField()); return base[index]; }
            set { base[index] = value; }
        }
    }

    public class ReportInfo { }
    public class ExportOptions { }
}
