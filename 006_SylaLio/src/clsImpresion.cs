/*
 * Prints or exports a distribution order report with Crystal Reports, producing one report for
 * each id in the comma-separated Tickets string. Callers first set Servidor, BasedeDatos and
 * Tickets to choose the data, then TipoArchivo with NombreArchivo, CarpetaDestinoArchivo and
 * Extension, or Impresora, to choose the output. For each ticket, ImprimeOrdenDistribucion loads a
 * template and sets the login on the main and subreport tables. It then sets the id under two
 * parameter names through SetCurrentValuesForParameterField, and finally exports the report to
 * disk or prints it. PARAMETER_FIELD_NAME passes the parameter name to that helper, so it is
 * assigned before each call.
 */
using System;
using System.Collections;
using System.Web;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace SylaLio
{
    public class clsImpresion
    {
        /// <summary>
        /// Backing fields for the properties. PARAMETER_FIELD_NAME selects which report parameter
        /// SetCurrentValuesForParameterField fills.
        /// </summary>
        string m_impresora = "", m_Incidencia = "", m_NombreArchivo = "", m_Servidor = "", m_BaseDatos = "",
            m_NombreReporte = "", m_Tickets = "", m_CarpetaDestinoArchivo = "", mExtension = "",
            PARAMETER_FIELD_NAME = "";

        int m_Copias = 0;
        
        ExportFormatType m_TipoArchivo;

        ParameterField paramField = new ParameterField();
        ParameterFields paramFields = new ParameterFields();
        ParameterDiscreteValue paramIncidencia = new ParameterDiscreteValue();
        ParameterValues oParmaVal = new ParameterValues();

        /// <summary>
        /// Holds the ids split from Tickets at the start of each print call.
        /// </summary>
        string[] aTickets;

        

        #region "Propiedades"

        /// <summary>
        /// Ids are taken exactly as split, so "5,7" gives two reports and "5, 7" gives the ids "5"
        /// and " 7".
        /// </summary>
        public string Tickets
        {
            get { return m_Tickets; }
            set { m_Tickets = value; }
        }
        public string Incidencia
        {
            get { return m_Incidencia; }
            set { m_Incidencia = value; }
        }
        public string Impresora
        {
            get { return m_impresora; }
            set { m_impresora = value; }
        }
        public int Copias
        {
            get { return m_Copias; }
            set { m_Copias = value; }
        }
        public string NombreArchivo
        {
            get { return m_NombreArchivo; }
            set { m_NombreArchivo = value; }
        }
        /// <summary>
        /// PortableDocFormat or Excel, or any type combined with a file name, exports to disk.
        /// NoFormat without a file name prints.
        /// </summary>
        public ExportFormatType TipoArchivo
        {
            get { return m_TipoArchivo; }
            set { m_TipoArchivo = value; }
        }
        public string Servidor 
        {
            get { return m_Servidor; }
            set { m_Servidor = value; }
        }
        public string BasedeDatos
        {
            get { return m_BaseDatos; }
            set { m_BaseDatos = value; }
        }
        public string Reporte
        {
            get { return m_NombreReporte; }
            set { m_NombreReporte = value; }
        }
        /// <summary>
        /// Joined to file names by plain concatenation, so "c:\out" plus "x.pdf" gives
        /// "c:\outx.pdf"; the folder needs its trailing separator.
        /// </summary>
        public string CarpetaDestinoArchivo
        {
            get { return m_CarpetaDestinoArchivo; }
            set { m_CarpetaDestinoArchivo = value; }
        }
        public string Extension
        {
            get { return mExtension; }
            set { mExtension = value; }
        }
        #endregion

        #region Reporte
        /// <summary>
        /// Returns false as soon as one export throws, after closing that report, and files already
        /// written for earlier tickets stay on disk. Otherwise it returns true, including for types
        /// that neither export nor print. MostrarDetalle sets the VerDetalle formula to "1" or "0".
        /// </summary>
        public bool ImprimeOrdenDistribucion(bool MostrarDetalle)
        {
            ArrayList arrIncidencias = new ArrayList();
            ArrayList arrVerDetalle = new ArrayList();
            ReportInfo Param = new ReportInfo();
            bool blnResultado = false;


            // An empty Tickets string splits into one empty id, so one report is still produced.
            aTickets = Tickets.Split(',');

            //Generar un reporte por cada incidencia
            ConnectionInfo infoConnection = new ConnectionInfo();

            infoConnection.DatabaseName = BasedeDatos;
            infoConnection.ServerName = Servidor;
            infoConnection.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            infoConnection.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];


            for (int r = 0; r < aTickets.Length; r++)
            {
                ReportDocument doc = new ReportDocument();

                paramField.Name = "@id_incidencia";
                // The list is emptied on each pass, so each report receives only its own ticket id
                // as parameter value.
                arrIncidencias.Clear();
                arrIncidencias.Add(aTickets[r]);
                paramIncidencia.Value = aTickets[r];


                // The TELBEDOR database loads its own template; every other database shares the
                // default one.
                if (BasedeDatos.Trim() == "FH_TELBEDOR")
                {
                    doc.Load("c:\\SylaLioPlantillas\\Nva_OrdenDistribucionTELBEDOR.rpt");
                }
                else
                {
                    doc.Load("c:\\SylaLioPlantillas\\Nva_OrdenDistribucion.rpt");
                }


                // Each main table gets the login and is then pointed at the procedure in the
                // chosen database, for example "FH_TELBEDOR.dbo.sp_webOrdenDistribucionPrint;1".
                Tables tablesMain = doc.Database.Tables;

                //----Change connection info for all Crystal Reports on the main report--------
                foreach (Table table in tablesMain)
                {

                    infoConnection.DatabaseName = BasedeDatos;

                    table.LogOnInfo.ConnectionInfo = infoConnection;

                    TableLogOnInfo tableLogOnInfo = table.LogOnInfo;
                    tableLogOnInfo.ConnectionInfo = infoConnection;
                    table.ApplyLogOnInfo(tableLogOnInfo);

                    table.Location = BasedeDatos.Trim() + ".dbo.sp_webOrdenDistribucionPrint;1";
                    tableLogOnInfo = null;
                }

                //--------------------------------------------------------------
                ReportDocument rptSubDocument = new ReportDocument();
                ConnectionInfo subInfoConnection = new ConnectionInfo();

                // Finds subreports by walking every object in every section, and gives each
                // subreport table its own login.
                foreach (CrystalDecisions.CrystalReports.Engine.Section section in doc.ReportDefinition.Sections)
                {
                    // loop through all the section and find all the report objects
                    foreach (CrystalDecisions.CrystalReports.Engine.ReportObject reportObject in section.ReportObjects)
                    {
                        if (reportObject.Kind == ReportObjectKind.SubreportObject)
                        {
                            // you will get here if it is a Sub report
                            SubreportObject subReportObject = (SubreportObject)reportObject;

                            // open the subreport
                            rptSubDocument = subReportObject.OpenSubreport(subReportObject.SubreportName);

                            //------------------------------------------------------------
                            Database dataBaseSub = rptSubDocument.Database;
                            Tables tblsSub = dataBaseSub.Tables;

                            foreach (Table tblSub in tblsSub)
                            {
                                // One ConnectionInfo is reused for every subreport table, so each
                                // pass sets its database again before ApplyLogOnInfo.
                                subInfoConnection.ServerName = Servidor;
                                
                                // The ServiciosAdicionales subreport table always reads from
                                // MELVIFEN, whatever the main database is.
                                if(tblSub.Name=="ServiciosAdicionales")
                                    subInfoConnection.DatabaseName = "MELVIFEN";
                                else
                                    subInfoConnection.DatabaseName = BasedeDatos;

                                
                                subInfoConnection.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
                                subInfoConnection.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

                                TableLogOnInfo tableLogOnInfo = tblSub.LogOnInfo;
                                tableLogOnInfo.ConnectionInfo = subInfoConnection;
                                tblSub.ApplyLogOnInfo(tableLogOnInfo); 
                            }
                        }
                    }
                }
                //-------------------------------------------------

                doc.SetDatabaseLogon(System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"], System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"], Servidor, BasedeDatos);


                // The same one-id list is applied under two names, the plain "@id_incidencia" and
                // the "Pm-" prefixed name, each looked up in the report's parameter definitions.
                PARAMETER_FIELD_NAME = "@id_incidencia";
                SetCurrentValuesForParameterField(doc, arrIncidencias);

                PARAMETER_FIELD_NAME = "Pm-sp_webOrdenDistribucionPrint.id_incidencia";
                SetCurrentValuesForParameterField(doc, arrIncidencias);

                // The template must define a formula named VerDetalle, because its text is
                // replaced here.
                doc.DataDefinition.FormulaFields["VerDetalle"].Text = (MostrarDetalle)?"1":"0";


                // For example, with TipoArchivo Excel, an empty NombreArchivo, Tickets "5,7" and
                // Extension ".xls", this writes OrdenDistribucion5.xls and OrdenDistribucion7.xls
                // in CarpetaDestinoArchivo.
                if (NombreArchivo.Trim().Length > 0 ||
                   (TipoArchivo == ExportFormatType.PortableDocFormat ||
                   TipoArchivo == ExportFormatType.Excel))
                {
                    try
                    {
                        // NombreArchivo is used only for a single ticket; with several tickets,
                        // each file is named after its ticket.
                        if (aTickets.Length == 1)
                        {
                            if (NombreArchivo.Trim().Length > 0)
                            {
                                doc.ExportToDisk(TipoArchivo, CarpetaDestinoArchivo + NombreArchivo);
                            }
                            else
                                doc.ExportToDisk(TipoArchivo, CarpetaDestinoArchivo + "OrdenDistribucion" + aTickets[r] + Extension);
                        }
                        else
                        {
                            doc.ExportToDisk(TipoArchivo, CarpetaDestinoArchivo + "OrdenDistribucion" + aTickets[r] + Extension);
                        }
                    }
                    catch (Exception)
                    {
                        doc.Close();
                        doc = null;
                        return false;
                    }
                }
                else
                {
                    switch (TipoArchivo)
                    {
                        case ExportFormatType.NoFormat:
                            doc.PrintOptions.PrinterName = Impresora;
                            // Prints one collated copy; a start and end page of 0 means all pages.
                            doc.PrintToPrinter(1, true, 0, 0);

                            break;

                        default:

                            break;
                    }
                }

                // Each report is closed before the next ticket's template is loaded.
                doc.Close();
                doc = null;
                
            }

            blnResultado = true;
            return blnResultado;
        }

        /// <summary>
        /// Builds one ParameterValues from the list and applies it to the parameter named by
        /// PARAMETER_FIELD_NAME. Because the apply runs after each add, the last call carries all
        /// the values. With the one-item lists used here it runs once, and an empty list applies
        /// nothing.
        /// </summary>
        private void SetCurrentValuesForParameterField(ReportDocument reportDocument, ArrayList arrayList)
        {

            ParameterValues currentParameterValues = new ParameterValues();
            foreach (object submittedValue in arrayList)
            {
                ParameterDiscreteValue parameterDiscreteValue = new ParameterDiscreteValue();
                // Every value is passed as a string, whatever its type in the list.
                parameterDiscreteValue.Value = submittedValue.ToString();
                currentParameterValues.Add(parameterDiscreteValue);

                ParameterFieldDefinitions parameterFieldDefinitions = reportDocument.DataDefinition.ParameterFields;
                ParameterFieldDefinition parameterFieldDefinition = parameterFieldDefinitions[PARAMETER_FIELD_NAME];

                parameterFieldDefinition.ApplyCurrentValues(currentParameterValues);
            }
        }
        #endregion
    }
}
